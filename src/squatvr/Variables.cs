/*
 * Holds the squat exercise settings shared across the app through one lazily created instance:
 * user height, squat amplitude and speed, star counts, target size, hold and transition times,
 * difficulty and session duration. A static table maps each difficulty to five preset values.
 * ApplyAdvancedParameters copies the preset for the current Difficulty into the live settings, so
 * Difficulty must be set before it is called. Only UserHeight checks its input; every other setter
 * stores the value exactly as given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr{
    public class Variables
    {
        // Declaration du singleton
        private static Variables instance;

        
        // Initialise des attributs liés a l'utilisateur
        private float userHeight = 1.7f; // Taille de l'utilisateur de base
        /// <summary>
        /// The imperial fields are stored apart from userHeight, and nothing in this class converts
        /// between them.
        /// </summary>
        private int userHeightImperialFeet; // Taille de l'utilisateur en pieds
        private float userHeightImperialInches; // Taille de l'utilisateur en pouces

        
        /// <summary>
        /// The presets use negative values for the five squat levels and positive ones for
        /// Extension and SeatedStanding.
        /// </summary>
        private float squatAmplitude = -0.25f;   // Amplitude de la descente
        private float squatSpeed = 1;            // Vitesse de squat (descente et montée)

        // Assurer d'avoir le nbr d'etoiles en haut et en bas
        private int nbrStarsTop = 3;    
        private int nbrStarsBottom = 2; 

        private float targetSize = 1f;   // Taille des etiles
        
        /// <summary>
        /// Every member needs an entry in DifficultyPresets, or the lookup in
        /// ApplyAdvancedParameters throws KeyNotFoundException.
        /// </summary>
        public enum DifficultySquat
        {
            VeryEasy,
            Easy,    
            Medium,  
            Hard,    
            Expert,
            Extension,
            SeatedStanding
        }

        public struct DifficultyParam
        {
            public float SquatAmplitude;
            public float TargetSize;
            public float TimeHoldUp;
            public float TimeHoldDown;
            public float TimeTransition;
        }
        /// <summary>
        /// Readonly only fixes the reference, so entries can still be added or replaced at runtime.
        /// Reading across each row, a harder level lowers the amplitude and target size and
        /// shortens the up hold and transition, but lengthens the down hold.
        /// </summary>
        public static readonly Dictionary<DifficultySquat, DifficultyParam> DifficultyPresets = new Dictionary<DifficultySquat, DifficultyParam>
        {
            { DifficultySquat.VeryEasy, new DifficultyParam { SquatAmplitude = -0.16f, TargetSize = 1.1f, TimeHoldUp = 10f, TimeHoldDown = 0.5f, TimeTransition = 5f } },
            { DifficultySquat.Easy, new DifficultyParam { SquatAmplitude = -0.20f, TargetSize = 1.1f, TimeHoldUp = 5f, TimeHoldDown = 0.5f, TimeTransition = 4f } },
            { DifficultySquat.Medium, new DifficultyParam { SquatAmplitude = -0.24f, TargetSize = 1f, TimeHoldUp = 3f, TimeHoldDown = 1f, TimeTransition = 2f } },
            { DifficultySquat.Hard, new DifficultyParam { SquatAmplitude = -0.3f, TargetSize = 0.9f, TimeHoldUp = 2f, TimeHoldDown = 1.5f, TimeTransition = 1.5f } },
            { DifficultySquat.Expert, new DifficultyParam { SquatAmplitude = -0.40f, TargetSize = 0.8f, TimeHoldUp = 1f, TimeHoldDown = 2f, TimeTransition = 1f } },
            { DifficultySquat.Extension, new DifficultyParam { SquatAmplitude = 0.15f, TargetSize = 1f, TimeHoldUp = 3f, TimeHoldDown = 3f, TimeTransition = 2f } },
            { DifficultySquat.SeatedStanding, new DifficultyParam { SquatAmplitude = 0.46f, TargetSize = 1f, TimeHoldUp = 5f, TimeHoldDown = 5f, TimeTransition = 7f } },
        };

        // Temps pendant lequel on tient la position
        private float timeHoldUp = 4;     
        /// <summary>
        /// These defaults and the others (amplitude -0.25, time 4, 4, 3) differ from the Medium
        /// preset until ApplyAdvancedParameters runs.
        /// </summary>
        private float timeHoldDown = 4;   
        private float timeTransition = 3; 

        // Difficulté entrée par l'utilisateur
        private DifficultySquat difficulty = DifficultySquat.Medium;    

        // Pour les paramètres avancés -> les autres paramètres sont automatiquement assignés grace à l'attribut difficulty 
        private int sessionDuration = 0;         // en minutes
        private bool advancedParameters = false;

        
        /// <summary>
        /// The instance is built on first read. The public setter can replace it, and if it is set
        /// to null the next read builds a fresh one with default values.
        /// </summary>
        public static Variables Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Variables();
                }
                return instance;
            }

            set => instance = value;
        }

        /// <summary>
        /// Each of the five lines reads Difficulty again through the property. For Hard it sets
        /// amplitude -0.3, target 0.9, hold up 2, hold down 1.5 and transition 1.5. Height, speed,
        /// star counts and session duration are left unchanged.
        /// </summary>
        public void ApplyAdvancedParameters()
        {
            SquatAmplitude = DifficultyPresets[Difficulty].SquatAmplitude;
            TargetSize = DifficultyPresets[Difficulty].TargetSize;
            TimeHoldUp = DifficultyPresets[Difficulty].TimeHoldUp;
            TimeHoldDown = DifficultyPresets[Difficulty].TimeHoldDown;
            TimeTransition = DifficultyPresets[Difficulty].TimeTransition;
        }

        // Getters et setters

        public float UserHeight
        {
            get => userHeight;
            // The value is stored first and then clamped to the range 0 to 2.5. An input of 3.0 is
            // stored as 2.5, and -1 is stored as 0.
            set {
                userHeight = value;
                if (userHeight < 0.0f) { userHeight = 0.0f; }
                else if (userHeight > 2.5f) { userHeight = 2.5f; } 
            }
        }

        public float SquatAmplitude { get => squatAmplitude; set => squatAmplitude = value; }
        public float SquatSpeed { get => squatSpeed; set => squatSpeed = value; }
        public int NbrStarsTop { get => nbrStarsTop; set => nbrStarsTop = value; }
        public int NbrStarsBottom { get => nbrStarsBottom; set => nbrStarsBottom = value; }
        public float TargetSize { get => targetSize; set => targetSize = value; }
        public int SessionDuration { get => sessionDuration; set => sessionDuration = value; }
        public int UserHeightImperialFeet { get => userHeightImperialFeet; set => userHeightImperialFeet = value; }
        public float UserHeightImperialInches { get => userHeightImperialInches; set => userHeightImperialInches = value; }
        public float TimeHoldUp { get => timeHoldUp; set => timeHoldUp = value; }
        public float TimeHoldDown { get => timeHoldDown; set => timeHoldDown = value; }
        public float TimeTransition { get => timeTransition; set => timeTransition = value; }
        /// <summary>
        /// Setting Difficulty alone does not change any other setting until ApplyAdvancedParameters
        /// is called.
        /// </summary>
        public DifficultySquat Difficulty { get => difficulty; set => difficulty = value; }
        public bool AdvancedParameters { get => advancedParameters; set => advancedParameters = value; }
    }
}
