/*
 * Holds one set of body measurements and keeps a derived BMI in step with weight and height.
 * Setting either Weight or height recomputes Bmi once both are positive, so the two can be
 * assigned in either order. Limbs come in a combined form (arms, forearm, quads, calves) and in
 * left/right forms, and each side getter falls back to the combined value while its own value is
 * still zero. Most setters go through SetProperty from the base class, while Age and UnitSystemId
 * are plain auto-properties.
 */
using Fitness.Shared.Database.Sqlite.Exercise;
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;
using System;

namespace Fitness.Shared.Database.Model
{
    public class BodyStats : BaseDynamic

    {

        private int genderId;
        public int Age { get; set; }
        public int GenderId { get { return genderId; } set => SetProperty(ref genderId, value); }
        public int UnitSystemId { get; set; }
        
        /// <summary>
        /// Column attributes give Bmi, Bodyfat and Weight lower-case storage column names.
        /// </summary>
        [Column("bmi")]
        public double Bmi { get { return bmi; } set => SetProperty(ref bmi, value); }
        [Column("bodyfat")]
        public double Bodyfat { get { return bodyfat; } set => SetProperty(ref bodyfat, value); }
        [Column("weight")]
        public double Weight
        {
            get { return weight; }
            set
            {
                // The new weight is stored first so the BMI below uses it; while height is zero
                // the previous Bmi is left as it is.
                SetProperty(ref weight, value);
                if (weight > 0 && _height > 0)
                {
                    // Height is divided by 100 before squaring, so it is taken as centimetres:
                    // weight 80 and height 180 give 80 / 1.8² = 80 / 3.24 ≈ 24.69 after rounding
                    // to two decimals.
                    Bmi = Math.Round((weight / Math.Pow((height / 100), 2)), 2);
                }
            }
        }
        /// <summary>
        /// Inside this class the combined limb fields (_arms, _forearm, _quads, _calves) only feed
        /// the left/right getters.
        /// </summary>
        private double bmi;
        private double bodyfat;
        private double weight;
        private double _calories;
        private double _hip;
        private double _chest;
        private double _waist;
        private double _arms;
        private double _leftArm;
        private double _rightArm;
        private double _leftForearm;
        private double _rightForearm;
        private double _forearm;
        private double _quads;
        private double _leftQuad;
        private double _rightQuad;
        private double _shoulders;
        private double _calves;
        private double _leftCalf;
        private double _rightCalf;
        private double _neck;
        private double _height;


        public double calories { get { return _calories; } set => SetProperty(ref _calories, value); }
        public double hip { get { return _hip; } set => SetProperty(ref _hip, value); }
        public double chest { get { return _chest; } set => SetProperty(ref _chest, value); }
        public double waist { get { return _waist; } set => SetProperty(ref _waist, value); }
        /// <summary>
        /// The getter is internal, so the combined value can be assigned from anywhere but read
        /// only inside this assembly; outside code reads LeftArm and RightArm.
        /// </summary>
        public double arms
        {
            internal get { return _arms; }
            set => SetProperty(ref _arms, value);
        }
        public double LeftArm
        {
            get
            {
                // With no left value set, the combined value is copied straight into the field,
                // bypassing SetProperty; arms 35 makes LeftArm return 35 and keep it even if arms
                // later changes.
                if (_leftArm == 0 && arms > 0) { _leftArm = arms; }
                return _leftArm;
            }
            set => SetProperty(ref _leftArm, value);

        }
        public double RightArm
        {
            get
            {
                // Same fallback as LeftArm, for the right side.
                if (_rightArm == 0 && arms > 0) { _rightArm = arms; }
                return _rightArm;
            }
            set => SetProperty(ref _rightArm, value);

        }
        public double LeftForearm
        {
            get
            {
                if (_leftForearm == 0 && forearm > 0) { _leftForearm = forearm; }
                return _leftForearm;
            }
            set => SetProperty(ref _leftForearm, value);

        }
        public double RightForearm
        {
            get
            {
                if (_rightForearm == 0 && forearm > 0) { _rightForearm = forearm; }
                return _rightForearm;
            }
            set => SetProperty(ref _rightForearm, value);

        }
        /// <summary>
        /// Internal getter like arms; here only the side forearm getters read it.
        /// </summary>
        public double forearm
        {
            internal get { return _forearm; }
            set => SetProperty(ref _forearm, value);

        }
        public double quads
        {
            internal get { return _quads; }
            set => SetProperty(ref _quads, value);
        }
        public double LeftQuad
        {
            get
            {
                if (_leftQuad == 0 && quads > 0) { _leftQuad = quads; }
                return _leftQuad;
            }
            set => SetProperty(ref _leftQuad, value);

        }
        public double RightQuad
        {
            get
            {
                if (_rightQuad == 0 && quads > 0) { _rightQuad = quads; }
                return _rightQuad;
            }
            set => SetProperty(ref _rightQuad, value);

        }
        public double shoulders { get { return _shoulders; } set => SetProperty(ref _shoulders, value); }
        /// <summary>
        /// Combined calf value; LeftCalf and RightCalf adopt it while their own value is zero.
        /// </summary>
        public double calves
        {
            internal get { return _calves; }
            set => SetProperty(ref _calves, value);
        }
        public double LeftCalf
        {
            get
            {
                if (_leftCalf == 0 && calves > 0) { _leftCalf = calves; }
                return _leftCalf;
            }
            set => SetProperty(ref _leftCalf, value);

        }

        public double RightCalf
        {
            get
            {
                if (_rightCalf == 0 && calves > 0) { _rightCalf = calves; }
                return _rightCalf;
            }
            set => SetProperty(ref _rightCalf, value);

        }
        public double neck { get { return _neck; } set => SetProperty(ref _neck, value); }
        public double height
        {
            get { return _height; }
            set
            {
                // Same recomputation as the Weight setter, run after the new height is stored; it
                // needs weight already positive.
                SetProperty(ref _height, value);
                if (weight > 0 && _height > 0)
                {
                    Bmi = Math.Round(weight / Math.Pow((height / 100), 2), 2);
                }

            }
        }
    }

}
