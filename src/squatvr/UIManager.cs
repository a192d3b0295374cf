/*
 * Binds the squat-exercise settings panel and the results displays to the shared Variables and
 * AppManager state. Player input arrives two ways: the public On…Changed and On…Click handlers
 * write widget values into Variables, and Update latches arrow-key releases and toggles pause.
 * FixedUpdate then applies those key steps and refreshes every widget from Variables, so Variables
 * stays the single source each widget reads back. FixedUpdate does nothing until
 * CommunicationManagerHandler.InputLoaded is set, and it skips everything past the one-time load
 * step until LegacyManager.Converted is set; Start sets both when no gp.lock file is present.
 * Metric and imperial height inputs are kept in step by converting feet and inches into the metric
 * height field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using System.Threading;
using System.Globalization;

namespace solvira.squatvr
{
    /// <summary>
    /// Every serialized reference is optional in most paths: each use is guarded by a null check,
    /// so a scene can leave out any widget it does not show.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        [Header("Results")]
        [SerializeField]
        private Text uiScore;
        [SerializeField]
        private Text uiScoreWin;
        [SerializeField]
        private Text uiScoreFail;
        [SerializeField]
        private Transform uiBlockStarsWorld;
        [SerializeField]
        private Text uiWinStarsWorld;
        [SerializeField]
        private Text uiTotalStarsWorld;
        [SerializeField]
        private Text uiSquatsTotal;
        [SerializeField]
        private Text uiSquatsSuccessful;
        [SerializeField]
        private Text uiSquatsPercent;
        [SerializeField]
        private Text uiDuration;
        [SerializeField]
        private Text uiCountdown;

        [Header("Patient Height")]
        [SerializeField]
        private GameObject uiHeightBlock;
        [SerializeField]
        private GameObject uiHeightBlockImperial;
        [SerializeField]
        private Text uiHeightVal;
        [SerializeField]
        private InputField uiHeight;
        [SerializeField]
        private InputField uiHeightValFeet;
        [SerializeField]
        private InputField uiHeightValInches;




        [Header("Amplitude")]
        [SerializeField]
        private Text uiAmplitudeVal;
        [SerializeField]
        private Slider uiAmplitude;

        [Header("Speed")]
        [SerializeField]
        private Text uiSpeedVal;
        [SerializeField]
        private Slider uiSpeed;

        [Header("Stars")]
        [SerializeField]
        private Text uiNbrStarsTopVal;
        [SerializeField]
        private Slider uiNbrStarsTop;
        [SerializeField]
        private Text uiNbrStarsBottomVal;
        [SerializeField]
        private Slider uiNbrStarsBottom;
        [SerializeField]
        private StarsBlock uiNbrStarsTopBlock;
        [SerializeField]
        private StarsBlock uiNbrStarsBottomBlock;
        [SerializeField]
        private GameObject uiNbrStarsTopBackground;
        [SerializeField]
        private GameObject uiNbrStarsBottomBackground;

        [SerializeField]
        private InputField uiTimeHoldUp;
        [SerializeField]
        private InputField uiTimeHoldDown;
        [SerializeField]
        private InputField uiTimeTransition;
        [SerializeField]
        private Slider uiTimeHoldUpSlider;
        [SerializeField]
        private Slider uiTimeHoldDownSlider;
        [SerializeField]
        private Slider uiTimeTransitionSlider;

        [Header("Size Target")]
        [SerializeField]
        private Text uiSizeTargetVal;
        [SerializeField]
        private Slider uiSizeTarget;

        [Header("Difficulté")]
        [SerializeField]
        private Dropdown uiDifficulty;

        [Header("Paramètres avancés")]
        [SerializeField]
        private Toggle uiAdvanced;

        [SerializeField]
        private List<UIEnabler> listAdvanced = new List<UIEnabler>();

        

        [Header("Session Duration")]
        [SerializeField]
        private InputField uiSessionDuration;
        [SerializeField]
        private Text uiSessionDurationVal;

        [Header("Start / Stop / Reset Buttons")]
        [SerializeField]
        private GameObject uiStartButton;
        [SerializeField]
        private GameObject uiStopButton;
        [SerializeField]
        private ResetView resetView;
        [SerializeField]
        private Text SpeedValueGP;

        /// <summary>
        /// Arrow-key releases caught in Update are latched here until the next FixedUpdate step
        /// consumes and clears them, so a release is not lost between physics steps. While
        /// LegacyManager.Converted is false, FixedUpdate returns before clearing them, so releases
        /// stay latched until conversion.
        /// </summary>
        bool upPressed=false;
        bool downPressed=false;
        bool leftPressed=false;
        bool rightPressed=false;

        int signAmplitudeBeforeZero = 0; // -1 => below 0, 1 => above 0
        /// <summary>
        /// Seconds since this component began updating; OnDifficultyChanged ignores dropdown events
        /// during the first second.
        /// </summary>
        float timer = 0;

        float lastTimeEditedByUser = 0; // use to avoid slider refresh after user edited input field


        const float FixedDeltaTime = 0.0111111f; // 90 hz
        /// <summary>
        /// Parameters of the logarithmic mapping in SliderToTime and TimeToSlider: curveMax is the
        /// time reached at slider value 1, and curveScale sets how strongly the low end is
        /// stretched.
        /// </summary>
        float curveScale = 1, curveMax = 30;

        /// <summary>
        /// Static, so it is shared by every instance and survives scene loads. It is set on the
        /// first FixedUpdate after input is loaded, and the one-time speed and imperial height
        /// initialisation in FixedUpdate depend on it still being false.
        /// </summary>
        public static bool ValueGPLoaded = false;

        // Use this for initialization
        void Awake()
        {
            // Forces the main thread's culture to en-US, so current-culture parsing and ToString
            // use '.' as the decimal separator; the Replace(",", ".") calls elsewhere still
            // normalise text typed with commas.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        void Start()
        {
            // The lock file is looked for one folder above the data folder. When it is absent,
            // both loading gates are opened here so FixedUpdate runs without waiting for external
            // input.
            string gpFile = Application.dataPath + "/../gp.lock";
            if (!System.IO.File.Exists(gpFile))
            {
                Debug.Log("NO GP IN " + gpFile);
                CommunicationManagerHandler.InputLoaded = true;
                LegacyManager.Converted = true;
            }

            // Recenters the view once at startup through the same path as the reset button.
            OnResetSpaceClick();
        }

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;

            // Arrow keys only count while advanced parameters are enabled; they are acted on in
            // FixedUpdate, not here.
            if (Variables.Instance.AdvancedParameters)
            {
                if (Input.GetKeyUp(KeyCode.UpArrow))
                {
                    upPressed = true;
                }

                if (Input.GetKeyUp(KeyCode.DownArrow))
                {
                    downPressed = true;
                }

                if (Input.GetKeyUp(KeyCode.LeftArrow))
                {
                    leftPressed = true;
                }

                if (Input.GetKeyUp(KeyCode.RightArrow))
                {
                    rightPressed = true;
                }
            }

            if (AppManager.Instance != null)
            {
                // The Jump button toggles pause; the stop button is visible only while the session
                // is running.
                if (Input.GetButtonUp("Jump"))
                {
                    Debug.Log("PAUSE");

                    AppManager.Instance.IsPaused = !AppManager.Instance.IsPaused;
                    if (uiStartButton != null && uiStopButton != null)
                    {
                        uiStopButton.SetActive(!AppManager.Instance.IsPaused);
                    }
                }
            }

            // A positive SessionDuration means a timed session, so the remaining time is shown
            // instead of the elapsed time. For example, with 120 s and 45.4 s elapsed, the
            // countdown reads "75" and the elapsed field is hidden.
            bool countdown = Variables.Instance.SessionDuration > 0;

            uiDuration.transform.parent.gameObject.SetActive(!countdown);
            uiCountdown.transform.parent.gameObject.SetActive(countdown);

            if (uiDuration != null && AppManager.Instance != null)
            {
                uiDuration.text = AppManager.Instance.Duration.ToString("0").Replace(",", ".");
            }

            if (uiCountdown != null && AppManager.Instance != null)
            {
                uiCountdown.text = (Variables.Instance.SessionDuration - AppManager.Instance.Duration).ToString("0");
            }
        }

        /// <summary>
        /// Used to keep arrow-key steps from changing the time fields while the player is typing in
        /// any of the listed inputs.
        /// </summary>
        bool IsTextFieldFocused()
        {
            return uiHeight.isFocused || uiTimeHoldDown.isFocused || uiTimeHoldUp.isFocused || uiTimeTransition.isFocused || (uiSessionDuration != null && uiSessionDuration.isFocused);
        }

        private void FixedUpdate()
        {
            String unitsDatabase = LocalizationManager.CurrentUnits;

            // Nothing is refreshed or applied until external input is loaded.
            if (!CommunicationManagerHandler.InputLoaded)
            {
                return;
            }
            // One-time load of the speed text, read as metres per second, into the internal
            // per-step speed. Example: "1.5" gives 1.5 × 20 × 0.0111111 ≈ 0.333, the inverse of
            // the conversion used for uiSpeedVal further down.
            if (CommunicationManagerHandler.InputLoaded && !ValueGPLoaded && SpeedValueGP != null && SpeedValueGP.text != "")
            {
                Debug.Log("SPEED AT START : " + SpeedValueGP.text);
                float val;

                if (float.TryParse(SpeedValueGP.text, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    Debug.Log("SPEED , " + val + "  " + (val * 20) * FixedDeltaTime);
                    Variables.Instance.SquatSpeed = val * 20 * FixedDeltaTime;
                }
                else if (float.TryParse(SpeedValueGP.text.Replace(",", "."), out val))
                {
                    Debug.Log("SPEED . " + val + "  " + (val * 20) * FixedDeltaTime);
                    Variables.Instance.SquatSpeed = val * 20 * FixedDeltaTime;
                }
            }

            // One-time fill of the feet and inches fields from the stored metric height. Example:
            // 1.75 m gives int(5.74) = 5 feet and (1.75 − 1.524) / 0.0254 ≈ 8.9 inches.
            if (CommunicationManagerHandler.InputLoaded && !ValueGPLoaded && unitsDatabase =="Imperial" && uiHeightValFeet!=null && uiHeightValInches!=null && uiHeight!=null)
            {
                float m = Variables.Instance.UserHeight;
                int feet = (int) (m / 0.3048f);
                float inches = (m - feet * 0.3048f) / 0.0254f;

                uiHeightValFeet.text = feet.ToString("0");
                uiHeightValInches.text = inches.ToString("0.0").Replace(",", ".");

                
            }

            // Closes the one-time initialisation above; from the next step on, those two blocks
            // are skipped.
            if (CommunicationManagerHandler.InputLoaded)
            {
                ValueGPLoaded = true;
            }

            if (!LegacyManager.Converted)
            {
                return;
            }

            // Each up or down release moves the amplitude slider by 0.04 m. Stepping stops once
            // the amplitude passes ±1.96.
            if (upPressed && Variables.Instance.SquatAmplitude <= 1.96f && uiAmplitude != null)
            {
                uiAmplitude.value += 40f / 1000f;
            }

            if (downPressed && Variables.Instance.SquatAmplitude >= -1.96f && uiAmplitude != null)
            {
                uiAmplitude.value -= 40f / 1000f;
            }

            if (!IsTextFieldFocused())
            {
                // Left increases all three times and right decreases them, each by the step size
                // CalcTimeIncrement gives for its own current value. OnTimeEdited is stamped first
                // so the slider callbacks do not overwrite the new text within the next 0.1 s. The
                // refresh at the end of this method rewrites unfocused time fields from Variables,
                // so a step sticks only if the text change has already reached Variables.
                if (leftPressed && uiTimeHoldDown != null && uiTimeHoldUp != null && uiTimeTransition != null)
                {
                    float timeHoldDown = float.Parse(uiTimeHoldDown.text.Replace(",", "."));
                    float timeHoldUp = float.Parse(uiTimeHoldUp.text.Replace(",", "."));
                    float timeTransition = float.Parse(uiTimeTransition.text.Replace(",", "."));

                    OnTimeEdited();

                    uiTimeHoldDown.text = (timeHoldDown + CalcTimeIncrement(timeHoldDown)).ToString();
                    uiTimeHoldUp.text = (timeHoldUp + CalcTimeIncrement(timeHoldUp)).ToString();
                    uiTimeTransition.text = (timeTransition + CalcTimeIncrement(timeTransition)).ToString();
                }

                if (rightPressed && uiTimeHoldDown != null && uiTimeHoldUp != null && uiTimeTransition != null)
                {
                    float timeHoldDown = float.Parse(uiTimeHoldDown.text.Replace(",", "."));
                    float timeHoldUp = float.Parse(uiTimeHoldUp.text.Replace(",", "."));
                    float timeTransition = float.Parse(uiTimeTransition.text.Replace(",", "."));

                    OnTimeEdited();

                    uiTimeHoldDown.text = (timeHoldDown - CalcTimeIncrement(timeHoldDown)).ToString();
                    uiTimeHoldUp.text = (timeHoldUp - CalcTimeIncrement(timeHoldUp)).ToString();
                    uiTimeTransition.text = (timeTransition - CalcTimeIncrement(timeTransition)).ToString();
                }
            }

            // Latches are cleared after one step, so each key release acts at most once.
            upPressed = false;
            downPressed = false;
            leftPressed = false;
            rightPressed = false;

            if (uiScore != null && AppManager.Instance != null)
            {
                // Shows successes over attempts, zero-padded; for example, 12 successes and 8
                // failures read "012 / 020".
                uiScore.text = AppManager.Instance.Score.ToString("000") + " / " + (AppManager.Instance.Score + AppManager.Instance.Failed).ToString("000");
            }
            if (uiBlockStarsWorld!=null && AppManager.Instance!=null)
            {
                // The world star counter sits 2 m above the higher end of the squat: at UserHeight
                // when the amplitude is negative, otherwise at UserHeight + amplitude. Example:
                // height 1.70 and amplitude 0.30 give y = 4.0.
                float y = Variables.Instance.SquatAmplitude < 0 ?
                    Variables.Instance.UserHeight : Variables.Instance.UserHeight + Variables.Instance.SquatAmplitude;
                uiBlockStarsWorld.transform.position = new Vector3(uiBlockStarsWorld.transform.position.x,
                    y + 2,
                uiBlockStarsWorld.transform.position.z);
            }
            if (uiWinStarsWorld != null && AppManager.Instance != null)
            {
                uiWinStarsWorld.text = AppManager.Instance.Score.ToString("000");
            }
            if (uiTotalStarsWorld != null && AppManager.Instance != null)
            {
                uiTotalStarsWorld.text = (AppManager.Instance.Score + AppManager.Instance.Failed).ToString("000");
            }
            if (uiScoreWin != null && AppManager.Instance != null)
            {
                uiScoreWin.text = AppManager.Instance.Score.ToString("0");
            }
            if (uiScoreFail != null && AppManager.Instance != null)
            {
                uiScoreFail.text = AppManager.Instance.Failed.ToString("0");
            }
            if (uiSquatsTotal != null && AppManager.Instance != null)
            {
                uiSquatsTotal.text = AppManager.Instance.TotalSquats.ToString("0");
            }
            if (uiSquatsSuccessful != null && AppManager.Instance != null)
            {
                uiSquatsSuccessful.text = AppManager.Instance.SuccessfulSquats.ToString("0");
            }
            // The attempts > 0 check keeps the percentage from dividing by zero. Example: 12 of 20
            // gives "60".
            if (uiSquatsPercent != null && AppManager.Instance != null && AppManager.Instance.Score + AppManager.Instance.Failed > 0)
            {
                uiSquatsPercent.text = ((float)AppManager.Instance.Score / (AppManager.Instance.Score + AppManager.Instance.Failed) * 100.0f).ToString("0").Replace(",", ".");
            }

            if (uiHeightBlock != null && uiHeightBlockImperial != null && uiHeightValFeet != null && uiHeightValInches != null && uiHeight != null && uiHeightVal != null)
            {
                if (unitsDatabase == "Imperial")
                {
                    uiHeightBlock.SetActive(false);
                    uiHeightBlockImperial.SetActive(true);

                    // A character limit of 0 means no limit, so the six-decimal metres text
                    // written below is not truncated.
                    uiHeight.characterLimit = 0;


                    if (ValueGPLoaded)
                    {
                        // Both fields empty means nothing has been entered yet, so they are
                        // refilled from the stored height.
                        if (uiHeightValFeet.text == "" && uiHeightValInches.text == "")
                        {
                            float m = Variables.Instance.UserHeight;
                            int feet = (int)(m / 0.3048f);
                            float inches = (m - feet * 0.3048f) / 0.0254f;

                            uiHeightValFeet.text = feet.ToString("0");
                            uiHeightValInches.text = inches.ToString("0.0").Replace(",", ".");
                        }

                        int feetV = 0;
                        float inchesV = 0;

                        // The inches text is retried with commas replaced only when feet parse and
                        // inches do not. If feet fail to parse, inches are never read, and both
                        // stay 0.
                        if (int.TryParse(uiHeightValFeet.text, out feetV) && !float.TryParse(uiHeightValInches.text, NumberStyles.Float, CultureInfo.CurrentCulture, out inchesV))
                        {
                            float.TryParse(uiHeightValInches.text.Replace(",", "."), out inchesV);

                        }

                        // Caps the height at 8 ft 2.4 in (8 × 0.3048 + 2.4 × 0.0254 ≈ 2.499 m),
                        // and rewrites the fields to match.
                        if ((feetV == 8 && inchesV >= 2.4252)||feetV > 8)
                        {
                            uiHeightValFeet.text = "8";
                            uiHeightValInches.text = "2.4";
                            feetV = 8;
                            inchesV = 2.4f;
                        }

                        if (feetV < 0)
                        {
                            uiHeightValFeet.text = "0";
                            feetV = 0;
                        }

                        if (inchesV < 0)
                        {
                            uiHeightValInches.text = "0.0";
                            inchesV = 0f;
                        }

                        // The converted metric value goes into the metric input field. Example: 5
                        // ft 9 in gives 1.524 + 0.2286 = 1.7526, written as "1.752600".
                        float metersValue = feetV * 0.3048f + inchesV * 0.0254f;
                        uiHeight.text = metersValue.ToString("0.000000").Replace(",", ".");
                    }

                }
                else
                {
                    uiHeightBlock.SetActive(true);
                    uiHeightBlockImperial.SetActive(false);
                }
            }

            if (uiHeightVal != null)
            {
                uiHeightVal.text = Variables.Instance.UserHeight.ToString("0.00").Replace(",", ".") + " m";
            }

            if (uiHeight != null)
            {
                float curVal = Variables.Instance.UserHeight;
                float readVal = 0;

                // If the metric field parses to a value that differs from UserHeight by more than
                // 0.0001, it is reset to UserHeight. Text that does not parse is left untouched.
                // So the imperial conversion above survives only once UserHeight holds the same
                // value.
                if (float.TryParse(uiHeight.text, NumberStyles.Float, CultureInfo.CurrentCulture, out readVal))
                {
                    if (Mathf.Abs(curVal - readVal) > 0.0001f)
                    {
                        uiHeight.text = Variables.Instance.UserHeight.ToString("0.00").Replace(",", ".");
                    }
                }
                else if (float.TryParse(uiHeight.text.Replace(",", "."), out readVal))
                {
                    if (Mathf.Abs(curVal - readVal) > 0.0001f)
                    {
                        uiHeight.text = Variables.Instance.UserHeight.ToString("0.00").Replace(",", ".");
                    }
                }

                
            }

            // The dropdown index mirrors the enum value of Difficulty, so the two orderings must
            // match.
            if (uiDifficulty != null)
            {
                uiDifficulty.value = (int)(Variables.Instance.Difficulty);
            }

            if (uiAmplitudeVal != null)
            {
                // In imperial units the amplitude is shown in feet; for example, 0.50 m × 3.28084
                // reads "1.64'".
                if (unitsDatabase == "Imperial")
                {
                    uiAmplitudeVal.text = (Variables.Instance.SquatAmplitude * 3.28084f).ToString("0.00").Replace(",", ".") + "'";
                }
                else
                {
                    uiAmplitudeVal.text = Variables.Instance.SquatAmplitude.ToString("0.00").Replace(",", ".") + " m";
                }
            }

            if (uiAmplitude != null)
            {
                uiAmplitude.value = Variables.Instance.SquatAmplitude;
            }

            if (uiSpeedVal != null)
            {
                // Converts the internal per-step speed back to metres per second; for example,
                // 0.333 / 20 / 0.0111111 ≈ 1.5. The speed slider uses a different scale,
                // SquatSpeed × 100, so 0.333 shows as 33.3.
                float valMeters = Variables.Instance.SquatSpeed / 20f / FixedDeltaTime;
                if (unitsDatabase == "Imperial")
                {
                    uiSpeedVal.text = (valMeters * 3.28084f).ToString("0.00").Replace(",", ".") + " ft/s";
                }
                else
                {
                    uiSpeedVal.text = (valMeters).ToString("0.0").Replace(",", ".") + " m/s";
                }

                // The speed text field is rewritten every step once input is loaded, so it always
                // reflects the current speed rather than what was loaded.
                if (SpeedValueGP != null && CommunicationManagerHandler.InputLoaded)
                {
                    SpeedValueGP.text = (valMeters).ToString("0.0").Replace(",", ".");
                }
            }
            if (uiSpeed != null)
            {
                uiSpeed.value = Variables.Instance.SquatSpeed * 100;
            }

            if (uiNbrStarsTopVal != null)
            {
                uiNbrStarsTopVal.text = Variables.Instance.NbrStarsTop.ToString("00");
            }
            if (uiNbrStarsBottomVal != null)
            {
                uiNbrStarsBottomVal.text = Variables.Instance.NbrStarsBottom.ToString("00");
            }
            // A star block is written only when its value differs from Variables.
            if (uiNbrStarsTopBlock != null)
            {
                if (uiNbrStarsTopBlock.Val != Variables.Instance.NbrStarsTop)
                {
                    uiNbrStarsTopBlock.Val = Variables.Instance.NbrStarsTop;
                }
            }
            if (uiNbrStarsBottomBlock != null)
            {
                if (uiNbrStarsBottomBlock.Val != Variables.Instance.NbrStarsBottom)
                {
                    uiNbrStarsBottomBlock.Val = Variables.Instance.NbrStarsBottom;
                }
            }

            if (uiSizeTargetVal != null)
            {
                // Target size is stored as a fraction and shown as a percentage; for example, 0.85
                // reads "085%" and sets the slider to 85.
                uiSizeTargetVal.text = (Variables.Instance.TargetSize * 100).ToString("000") + "%";
            }
            if (uiSizeTarget != null)
            {
                uiSizeTarget.value = Variables.Instance.TargetSize * 100;
            }

            if (uiSessionDuration != null)
            {
                int valInt = Variables.Instance.SessionDuration, valInt2 = 0;
                // Text that fails to parse is left as typed here; OnSessionDurationChanged handles
                // it when the edit is submitted.
                if ((int.TryParse(uiSessionDuration.text, out valInt2)) && (valInt != valInt2))
                {
                    uiSessionDuration.text = Variables.Instance.SessionDuration.ToString("0");
                }
            }
            if (uiSessionDurationVal != null)
            {
                // Zero or less means an untimed session, shown with the localized "Infinity"
                // label.
                if (Variables.Instance.SessionDuration <= 0)
                {
                    uiSessionDurationVal.text = LocalizationManager.GetTranslation("Infinity");
                }
                else
                {
                    uiSessionDurationVal.text = Variables.Instance.SessionDuration + " s";
                }
            }

            if (uiAdvanced != null)
            {
                uiAdvanced.isOn = Variables.Instance.AdvancedParameters;

                // Every listed advanced control is enabled or disabled with the toggle on each
                // step.
                foreach (UIEnabler ui in listAdvanced)
                {
                    ui.Interactable = uiAdvanced.isOn;
                }
            }

            // The time fields are refreshed from Variables only while unfocused, so text being
            // typed is not overwritten.
            if (uiTimeHoldUp != null)
            {
                if (!uiTimeHoldUp.isFocused)
                {
                    uiTimeHoldUp.text = Variables.Instance.TimeHoldUp.ToString("0.00");
                }
            }
            if (uiTimeHoldDown != null)
            {
                if (!uiTimeHoldDown.isFocused)
                {
                    uiTimeHoldDown.text = Variables.Instance.TimeHoldDown.ToString("0.00");
                }
            }
            if (uiTimeTransition != null)
            {
                if (!uiTimeTransition.isFocused)
                {
                    uiTimeTransition.text = Variables.Instance.TimeTransition.ToString("0.00");
                }
            }
        }


        /// <summary>
        /// Returns the step size used by the arrow keys: 0.1 below 1 s, 0.25 below 4 s, 0.5 below
        /// 10 s, and 1 from 10 s up. For example, 3.9 steps by 0.25 to 4.15, and the next step from
        /// there is 0.5.
        /// </summary>
        float CalcTimeIncrement(float currentVal)
        {
            if (currentVal < 1)
            {
                return 0.1f;
            }
            if (currentVal < 4)
            {
                return 0.25f;
            }
            else if (currentVal < 10)
            {
                return 0.5f;
            }

            return 1f;
        }

        /// <summary>
        /// Maps slider position 0..1 onto 0..curveMax on a logarithmic curve, giving finer control
        /// at short times. With scale 1 and max 30, position 0.5 gives √31 − 1 ≈ 4.57.
        /// </summary>
        float SliderToTime(float valSlider)
        {
            return curveScale * (Mathf.Exp(Mathf.Log(curveMax / curveScale + 1) * valSlider) - 1);
        }

        /// <summary>
        /// Exact inverse of SliderToTime; for example, 4.57 maps back to ln(5.57) / ln(31) ≈ 0.5.
        /// </summary>
        float TimeToSlider(float valTime)
        {
            return Mathf.Log(valTime / curveScale + 1) / Mathf.Log(curveMax / curveScale + 1);
        }

        /// <summary>
        /// The height text is tried with the current culture, then with commas replaced. If neither
        /// parses, the field is reset to the stored height.
        /// </summary>
        public void OnHeightChanged()
        {
            if (uiHeight != null)
            {
                float val = Variables.Instance.UserHeight;
                if (float.TryParse(uiHeight.text, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    Variables.Instance.UserHeight = val;
                }
                else if (float.TryParse(uiHeight.text.Replace(",", "."), out val))
                {
                    Variables.Instance.UserHeight = val;
                }
                else
                {
                    uiHeight.text = Variables.Instance.UserHeight.ToString("0.00").Replace(",",".");
                }

                
            }
        }

        public void OnAmplitudeChanged()
        {
            if (uiAmplitude != null)
            {
                // Remembers the sign of the last amplitude that was not effectively zero. An
                // amplitude resting at 0 keeps the previous sign, so moving 0.04 → 0 → −0.04 still
                // counts as one crossing.
                if (Mathf.Abs(Variables.Instance.SquatAmplitude) > 0.0001f)
                {
                    signAmplitudeBeforeZero = Variables.Instance.SquatAmplitude < 0 ? -1 : 1;
                }

                // Crossing zero turns the squat direction around, so the top and bottom star
                // counts are swapped and the current series is restarted. Example: at +0.20 with 5
                // top and 3 bottom stars, moving to −0.04 gives 3 top and 5 bottom.
                if ((signAmplitudeBeforeZero > 0 && uiAmplitude.value < 0) ||
                    (signAmplitudeBeforeZero < 0 && uiAmplitude.value > 0))
                {
                    // switch amplitude zero crossing => invert top / bottom stars
                    int tmp = Variables.Instance.NbrStarsTop;
                    Variables.Instance.NbrStarsTop = Variables.Instance.NbrStarsBottom;
                    Variables.Instance.NbrStarsBottom = tmp;
                    Variables.Instance.SquatAmplitude = uiAmplitude.value;

                    if (AppManager.Instance != null)
                    {
                        AppManager.Instance.RestartSerie();
                    }
                }
                else
                {
                    Variables.Instance.SquatAmplitude = uiAmplitude.value;
                }
            }
        }

        public void OnSpeedChanged()
        {
            if (uiSpeed != null)
            {
                // The slider holds speed × 100, the same scale FixedUpdate writes back.
                Variables.Instance.SquatSpeed = uiSpeed.value / 100f;
            }
        }

        public void OnNbrStarsTopChanged()
        {
            if (uiNbrStarsTopBlock != null)
            {
                Variables.Instance.NbrStarsTop = uiNbrStarsTopBlock.Val;
            }
        }

        public void OnNbrStarsBottomChanged()
        {
            if (uiNbrStarsBottomBlock != null)
            {
                Variables.Instance.NbrStarsBottom = uiNbrStarsBottomBlock.Val;
            }
        }

        public void OnSizeTargetChanged()
        {
            if (uiSizeTarget != null)
            {
                Variables.Instance.TargetSize = uiSizeTarget.value / 100f;
            }
        }

        public void OnSessionDurationChanged()
        {
            if (uiSessionDuration != null)
            {
                // Negative entries become 0 (untimed), and an empty field also means 0. Any other
                // unparsable text is replaced by the stored duration.
                int intVal = Variables.Instance.SessionDuration;
                if (Int32.TryParse(uiSessionDuration.text, out intVal))
                {
                    if (intVal < 0)
                    {
                        intVal = 0;
                    }
                    Variables.Instance.SessionDuration = intVal;
                    uiSessionDuration.text = Variables.Instance.SessionDuration.ToString();
                }
                else
                {
                    if (uiSessionDuration.text == "")
                    {
                        uiSessionDuration.text = "0";
                        Variables.Instance.SessionDuration = 0;
                    }
                    else
                    {
                        uiSessionDuration.text = Variables.Instance.SessionDuration.ToString();
                    }
                }
            }
        }

        public void OnTimeHoldUpChanged()
        {
            if (uiTimeHoldUp != null)
            {
                // The typed time is clamped to 0.1–30 s and copied to its slider, so the slider
                // follows the field.
                Variables.Instance.TimeHoldUp = Mathf.Clamp(
                    float.Parse(uiTimeHoldUp.text.Replace(",", ".")), 0.1f, 30f);

                if (uiTimeHoldUpSlider != null)
                {
                    uiTimeHoldUpSlider.value = Variables.Instance.TimeHoldUp;
                }
            }
        }

        public void OnTimeHoldDownChanged()
        {
            if (uiTimeHoldDown != null)
            {
                // Same clamp and slider sync as for the hold-up time.
                Variables.Instance.TimeHoldDown = Mathf.Clamp(
                    float.Parse(uiTimeHoldDown.text.Replace(",", ".")), 0.1f, 30f);

                if (uiTimeHoldDownSlider != null)
                {
                    uiTimeHoldDownSlider.value = Variables.Instance.TimeHoldDown;
                }
            }
        }

        public void OnTimeEdited()
        {
            // Timestamp checked by the three slider callbacks below.
            lastTimeEditedByUser = Time.time;
        }

        public void OnTimeTransitionChanged()
        {
            if (uiTimeTransition != null)
            {
                // Same clamp and slider sync as for the hold times.
                Variables.Instance.TimeTransition = Mathf.Clamp(
                    float.Parse(uiTimeTransition.text.Replace(",", ".")), 0.1f, 30f);

                if (uiTimeTransitionSlider != null)
                {
                    uiTimeTransitionSlider.value = Variables.Instance.TimeTransition;
                }
            }
        }

        public void OnTimeHoldUpSliderChanged()
        {
            // Slider moves are copied into the field only when the field is not focused, at least
            // 0.1 s have passed since the last keyboard edit, and the scene has been loaded for
            // over 0.5 s, so events fired while the scene loads are ignored.
            if (uiTimeHoldUp != null && uiTimeHoldUpSlider != null && !uiTimeHoldUp.isFocused 
                && ((Time.time - lastTimeEditedByUser) > 0.1f) && Time.timeSinceLevelLoad>0.5f)
            {
                uiTimeHoldUp.text = uiTimeHoldUpSlider.value.ToString("0.00");
            }
        }

        public void OnTimeHoldDownSliderChanged()
        {
            // Same guard as the hold-up slider, except events are ignored for the first 1.5 s
            // after load.
            if (uiTimeHoldDown != null && uiTimeHoldDownSlider != null && !uiTimeHoldDown.isFocused
                && ((Time.time - lastTimeEditedByUser) > 0.1f) && Time.timeSinceLevelLoad > 1.5f)
            {
                uiTimeHoldDown.text = uiTimeHoldDownSlider.value.ToString("0.00");
            }
        }

        public void OnTimeTransitionSliderChanged()
        {
            // Same guard as the hold-up slider, with the 0.5 s load delay.
            if (uiTimeTransition != null && uiTimeTransitionSlider != null && !uiTimeTransition.isFocused
                && ((Time.time - lastTimeEditedByUser) > 0.1f) && Time.timeSinceLevelLoad > 0.5f)
            {
                uiTimeTransition.text = uiTimeTransitionSlider.value.ToString("0.00");
            }
        }

        public void OnDifficultyChanged()
        {
            if (uiDifficulty != null)
            {
                // During the first second, dropdown events are ignored while an AppManager exists,
                // so the value set at load does not change difficulty. Without an AppManager, they
                // apply at once.
                if (timer >= 1 || AppManager.Instance == null)
                {
                    Variables.Instance.Difficulty = (Variables.DifficultySquat)uiDifficulty.value;
                    // Once initial input is loaded, the difficulty's parameter preset is applied
                    // and the target size slider is resynced, since the preset can change
                    // TargetSize.
                    if (ValueGPLoaded)
                    {
                        Variables.Instance.ApplyAdvancedParameters();
                        uiSizeTarget.value = Variables.Instance.TargetSize * 100;
                    }
                }
            }
        }

        public void OnAdvancedChanged()
        {
            Debug.Log("OAC " + Variables.Instance.AdvancedParameters + " => " + uiAdvanced.isOn);
            if (uiAdvanced != null)
            {
                Variables.Instance.AdvancedParameters = uiAdvanced.isOn;

                // Switching advanced parameters off reapplies the preset parameters and resyncs
                // the target size slider.
                if (!Variables.Instance.AdvancedParameters)
                {
                    Debug.Log("APPLYADVANCED");
                    Variables.Instance.ApplyAdvancedParameters();
                    uiSizeTarget.value = Variables.Instance.TargetSize * 100;
                }
            }
        }

        public void OnCalibrateClick()
        {
            // The player's current head height, read from the main camera, becomes the reference
            // height.
            Variables.Instance.UserHeight = Camera.main.transform.position.y;
        }

        public void OnCalibrateImperialClick()
        {
            // Only the feet and inches text is set here; FixedUpdate converts it into the metric
            // field on a later step.
            if (uiHeightValFeet != null && uiHeightValInches!=null )
            {
                float m = Camera.main.transform.position.y;
                int feet = (int)(m / 0.3048f);
                float inches = (m - feet * 0.3048f) / 0.0254f;

                uiHeightValFeet.text = feet.ToString("0");
                uiHeightValInches.text = inches.ToString("0.0").Replace(",",".");
            }
        }


        public void OnCalibrateAmplitudeClick()
        {
            if (uiAmplitude != null)
            {
                // The amplitude becomes the head's offset from the calibrated height; for example,
                // crouching to 1.30 m with a 1.70 m height gives −0.40.
                uiAmplitude.value = Camera.main.transform.position.y - Variables.Instance.UserHeight;
            }
        }

        public void OnResetSpaceClick()
        {
            if (resetView != null)
            {
                // Recentering runs as a coroutine on this component, so it stops if this object is
                // disabled or destroyed.
                StartCoroutine(resetView.CallRecenter());
            }
        }
    }
}
