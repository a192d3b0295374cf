using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace solvira.squatvr
{
    /// <summary>
    /// Star rating widget whose value can also be set by typing a number into its label.
    /// </summary>
    public class StarsBlock : MonoBehaviour
    {
        public UnityEvent onValueChanged;

        [SerializeField] private Image[] stars;
        [SerializeField] private Color selectedColor = Color.yellow;
        [SerializeField] private Color highlightedColor = Color.green;
        [SerializeField] private Text ValueLabel;

        private int val;
        public int Val
        {
            get => val;

            set
            {
                // The setter goes through SetStars, so values are clamped and listeners notified.
                SetStars(value);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if(ValueLabel != null)
            {
                var d = 0;
                // Syncs the value from label edits; a label that does not parse is ignored.
                if(int.TryParse(ValueLabel.text, out d))
                {
                    if (d != Val)
                        Val = d;
                }
            }
        }

        public void SetStars(int nbr)
        {
            // Kept between 0 and the number of star images.
            if (nbr < 0)
                val = 0;
            else if (nbr <= stars.Length)
                val = nbr;
            else
                val = stars.Length;

            DisplayStars();
            onValueChanged?.Invoke();
        }

        /// <summary>
        /// Met d'un couleur spéciale les étoiles du au survol
        /// </summary>
        /// <param name="nbr"></param>
        public void HighlightStars(int nbr)
        {
            // Needs nbr >= 1, since index nbr - 1 is written; stars after the hovered one that are
            // still within the current value get the highlight colour.
            for (int i = 0; i < nbr - 1; i++)
                stars[i].color = selectedColor;

            stars[nbr - 1].color = selectedColor;

            for (int i = nbr; i < stars.Length; i++)
            {
                if (i < Val)
                    stars[i].color = highlightedColor;
                else
                    stars[i].color = Color.white;
            }
        }

        /// <summary>
        /// Affiche les étoiles (A appeler au survol, à la fin de ...)
        /// </summary>
        public void DisplayStars()
        {
            for(int i = 0; i < val; i++)
                stars[i].color = selectedColor;

            for (int i = val; i < stars.Length; i++)
                stars[i].color = Color.white;

            if(ValueLabel != null)
            {
                // Writing the label here, then reading it back in Update, gives the same value, so
                // no loop is started.
                ValueLabel.text = Val.ToString();
            }
        }
    }
}
