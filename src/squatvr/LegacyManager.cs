/*
 * Converts session parameters from an older settings layout into the current Variables values,
 * once per run. Update polls until both the UI values and the communication input report loaded.
 * It then walks the parameter dictionary and matches each entry by its French name to write squat
 * amplitude, star counts, squat speed, target size, the advanced flag and difficulty. Some entries
 * depend on ones read earlier in the same pass: the star counts read SquatAmplitude, and the
 * target size import needs the squat-height entry to have been seen first. The static Converted
 * flag then stops any further run.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;
using static solvira.squatvr.Variables;

namespace solvira.squatvr
{
    public class LegacyManager : MonoBehaviour
    {
        [SerializeField] private Text dbg;

        /// <summary>
        /// Static, so the conversion happens once per application run no matter how many managers
        /// exist.
        /// </summary>
        public static bool Converted = false;

        /// <summary>
        /// Set when the squat-height entry is found; the target size import is gated on it.
        /// </summary>
        bool isLegacy;
        bool hasAdvancedParameter;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (!Converted && UIManager.ValueGPLoaded && CommunicationManagerHandler.InputLoaded)
            {
                foreach (var p in CommunicationManagerHandler.CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters)
                {
                    Dbg(p.Value.Name["French"] + " : " + p.Value.Content.ToString());

                    if (p.Value.Name["French"] == "Hauteur en squat")
                    {
                        Debug.Log("* IMPORTING LEGACY " + p.Value.Name["French"]);
                        isLegacy = true;
                        // Amplitude is the squat height minus UserHeight, so a squat below
                        // standing height gives a negative value, e.g. 1.20 - 1.75 = -0.55. If
                        // both parses fail, d is 0 and SquatAmplitude keeps its previous value.
                        var d = 0f;
                        // The retry reads a decimal comma as a point.
                        if (float.TryParse(p.Value.Content.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                            Variables.Instance.SquatAmplitude = d - Variables.Instance.UserHeight;
                        else if (float.TryParse(p.Value.Content.ToString().Replace(",", "."), out d))
                            Variables.Instance.SquatAmplitude = d - Variables.Instance.UserHeight;

                        // Also runs after a failed parse, and then shows 0.00 as the squat height.
                        Dbg("    AMPLITUDE : " + d.ToString("0.00") + " - " + Variables.Instance.UserHeight.ToString("0.00") + " = " + Variables.Instance.SquatAmplitude.ToString("0.00"));
                    }

                    if (p.Value.Name["French"] == "Séquences debout")
                    {
                        Debug.Log("* IMPORTING LEGACY " + p.Value.Name["French"]);
                        var d = 0;
                        if (int.TryParse(p.Value.Content.ToString(), out d))
                        {
                            // Relies on SquatAmplitude having been set already, in this pass or
                            // earlier. With a negative amplitude the standing position is the top,
                            // so standing sequences become top stars.
                            if (Variables.Instance.SquatAmplitude < 0)
                                Variables.Instance.NbrStarsTop = d;
                            else
                                Variables.Instance.NbrStarsBottom = d;
                        }
                    }

                    if (p.Value.Name["French"] == "Séquences en squat")
                    {
                        Debug.Log("* IMPORTING LEGACY " + p.Value.Name["French"]);
                        var d = 0;
                        if (int.TryParse(p.Value.Content.ToString(), out d))
                        {
                            // Mirrors the standing case: when the squat moves down, squat
                            // sequences go to the bottom stars.
                            if (Variables.Instance.SquatAmplitude < 0)
                                Variables.Instance.NbrStarsBottom = d;
                            else
                                Variables.Instance.NbrStarsTop = d;
                        }
                    }

                    if (p.Value.Name["French"] == "Nombre de cibles par secondes")
                    {
                        Debug.Log("* IMPORTING LEGACY " + p.Value.Name["French"]);

                        var jobj = p.Value.Content as JObject;
                        if (jobj != null)
                        {
                            var slider = jobj.ToObject<SliderInfo>();
                            if (slider != null)
                            {
                                // The slider default is scaled by 1.15/4.5 and kept within
                                // 0.05..3, e.g. 4.5 targets per second gives 1.15 and 1 gives
                                // about 0.26.
                                Variables.Instance.SquatSpeed = Mathf.Clamp(slider.DefaultValue * 1.15f / 4.5f, 0.05f, 3f);
                                Debug.Log("Cibles/s : " + slider.DefaultValue + " -> " + Variables.Instance.SquatSpeed);
                            }
                            else
                                Debug.LogError("Cibles/s : SliderInfo null");
                        }
                        else
                            Debug.LogError("Cibles/s : JObject null");

                    }

                    // Applied only if the squat-height entry came earlier in the iteration, so
                    // dictionary order decides whether it runs.
                    if (p.Value.Name["French"] == "Taille du viseur" && isLegacy)
                    {
                        Debug.Log("* IMPORTING LEGACY " + p.Value.Name["French"]);
                        var jobj = p.Value.Content as JObject;

                        if (jobj != null)
                        {
                            var slider = jobj.ToObject<SliderInfo>();
                            // The default value times ten, kept within 0.5..2, e.g. 0.1 gives 1.
                            if (slider != null)
                                Variables.Instance.TargetSize = Mathf.Clamp(slider.DefaultValue * 10, .5f, 2f);
                            else
                                Debug.LogError("Taille viseur : SliderInfo null");
                        }
                        else
                            Debug.LogError("Taille viseur : JObject null");
                    }

                    if (p.Value.Name["French"] == "Réglages avancés")
                    {
                        hasAdvancedParameter = true;
                        // An exact, case-sensitive comparison with "True"; any other text turns
                        // advanced parameters off.
                        Variables.Instance.AdvancedParameters = p.Value.Content.ToString() == "True";
                    }

                    if (p.Value.Name["French"] == "Difficulté")
                    {
                        Debug.Log("DIFFICULTY LEGACY " + p.Value.Content.ToString());
                        var jobj = p.Value.Content as JObject;
                        if (jobj != null)
                        {
                            var di = jobj.ToObject<DropdownInfo>();
                            if (di != null)
                            {
                                Debug.Log("ADVANCED DIFF " + di.IndexSelected);
                                // The dropdown index is cast straight to DifficultySquat, so the
                                // dropdown entries must be in the same order as the enum.
                                Variables.Instance.Difficulty = (DifficultySquat)di.IndexSelected;
                            }
                        }
                    }
                }

                Debug.Log("Has Advanced : "+ hasAdvancedParameter);
                Converted = true;
            }
        }

        /// <summary>
        /// Logs to the console and, when a Text is assigned, also appends the message there on a
        /// new line.
        /// </summary>
        void Dbg(string msg)
        {
            Debug.Log(msg);
            if (dbg != null)
                dbg.text += "\n" + msg;
        }
    }
}
