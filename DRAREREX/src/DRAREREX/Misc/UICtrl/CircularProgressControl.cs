/*
 * Draws a spinning busy indicator: a ring of spokes whose opacity fades away from a leading spoke.
 * Setting Progress starts or stops a timer; each tick moves _angle one spoke step in the chosen
 * direction and invalidates, and OnPaint redraws the whole ring from _angle. InitMember recomputes
 * the step and fade from the spoke count and resets _angle to StartAngle. Changing Spokes,
 * TickColor or StartAngle therefore restarts the ring at its start position. The timer is added to
 * components and is disposed with them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;

namespace DRAREREX.Misc.UICtrl
{
    public class CircularProgressControl : UserControl
    {
        private static readonly Color DEFAULT_TICK_COLOR = Color.FromArgb(58, 58, 58);
        private static readonly Size MINIMUM_CONTROL_SIZE = new Size(28, 28);

        private const int DEFAULT_SPOKES_COUNT = 12;
        private const double DEFAULT_START_ANGLE = 3 * Math.PI / 2;

        private const int MIN_SPOKES_COUNT = 4;
        private const int DEFAULT_INTERVAL = 60;

        private const double DEFAULT_ALPHA_START = 0xFF;
        /// <summary>
        /// Degrees to radians: a StartAngle of 90 gives 90·π/180 = π/2.
        /// </summary>
        private const double KOF_CONVERT_ANGLE = Math.PI / 180;

        private const float KOF_GOLDEN_SECTION = 1.618f;

        private const int MAX_ANGLE = 360;
        private const int KOF_SMOOTH_MODE = 2;

        private IContainer components;

        private double _angle = DEFAULT_START_ANGLE;

        private Int32 _interval = DEFAULT_INTERVAL;
        private double _angleIncrementR;
        private double _alphaDecrement;

        private int _startAngle;

        private Timer _paintTimer = new Timer();
        private UInt32 _spokesCount = DEFAULT_SPOKES_COUNT;

        private Color _tickColor = DEFAULT_TICK_COLOR;

        private Direction _rotation = Direction.CLOCKWISE;

        public enum Direction
        {
            CLOCKWISE = -1, ANTICLOCKWISE = 1
        }

        /// <summary>
        /// Количество побочных черточек.
        /// </summary>
        [Browsable(true)]
        public UInt32 Spokes
        {
            get
            {
                return _spokesCount;
            }
            set
            {
                // Counts below 4 are raised to 4, and InitMember then recomputes the step and fade
                // for the new count.
                _spokesCount = (UInt32)Math.Max(value, MIN_SPOKES_COUNT);
                InitMember();
            }
        }

        /// <summary>
        /// Интервал, с которым вызывается таймерный метод.
        /// </summary>
        [Browsable(true)]
        public Int32 Interval
        {
            get { return _interval; }
            set
            {
                // Values below 1 become 1, and a running timer picks up the new interval at once.
                _interval = Math.Max(value, 1);

                _paintTimer.Interval = _interval;
            }
        }

        [Browsable(true)]
        public Color TickColor
        {
            get
            {
                return _tickColor;
            }
            set
            {
                _tickColor = value;
                InitMember();
            }
        }

        [Browsable(true)]
        public Direction Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                // No InitMember call here, so the new direction applies from the next tick without
                // resetting the position.
                _rotation = value;
            }
        }

        /// <summary>
        /// Угол поворота начальной черточки в градусах.
        /// </summary>
        [Browsable(true)]
        public Int32 StartAngle
        {
            get { return _startAngle; }
            set
            {
                // The remainder keeps the sign of the value, so -450 is stored as -90, not 270.
                _startAngle = value % MAX_ANGLE;
                InitMember();
            }
        }

        [Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return Color.Transparent;
            }
            // Whatever value is assigned, the base receives Transparent.
            set
            {
                base.BackColor = Color.Transparent;
            }
        }

        [Browsable(false)]
        public override Size MinimumSize
        {
            get
            {
                return MINIMUM_CONTROL_SIZE;
            }
            // The assigned value is ignored; the minimum stays 28×28.
            set
            {
                base.MinimumSize = MINIMUM_CONTROL_SIZE;
            }
        }

        public CircularProgressControl()
        {
            // The control repaints on every tick, and double buffering avoids flicker from those
            // redraws.
            DoubleBuffered = true;

            InitializeComponent();
            // InitializeComponent has to run first because it creates components; adding the timer
            // there ties its disposal to Dispose.
            components.Add(_paintTimer);
            InitMember();

            _paintTimer.Tick += OnTimerTick;
        }

        #region Обработчики событий

        /// <summary>
        /// Метод, вызываемый с заданным интервалом.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            switch (Rotation)
            {
                case Direction.CLOCKWISE:
                    _angle += _angleIncrementR;
                    break;
                case Direction.ANTICLOCKWISE:
                    _angle -= _angleIncrementR;
                    break;
                default:
                    // An undefined Direction value, cast from another integer, is logged, and the
                    // tick returns without moving or redrawing.
                    Trace.WriteLine("Unknown rotation option.");
                    return;
            }

            // Wraps after a full turn to keep the angle bounded. An angle and the same angle plus
            // 2π draw the same.
            if (Math.Abs(_angle) >= 2 * Math.PI)
            {
                // The % operator keeps the sign, so _angle stays within (−2π, 2π) in both
                // directions.
                _angle %= 2 * Math.PI;
            }

            // Перерисовывем контрол.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            
            double alpha = DEFAULT_ALPHA_START;
            double angle = _angle;

            int controlWidth = ClientRectangle.Width;
            int controlHeight = ClientRectangle.Height;

            // The 2-pixel slack keeps the round caps off the control's edge.
            float size = Math.Min(controlWidth, controlHeight) - 2;

            // Pen width scales with size and spoke count: 26 px over 12 spokes gives about 2.17
            // px.
            Pen tickPen = new Pen(TickColor, size / _spokesCount);
            tickPen.EndCap = LineCap.Round;
            tickPen.StartCap = LineCap.Round;

            // Subtracting the full pen width leaves room for the round cap, since outerRadius +
            // width/2 = size/2. For example, (26 − 2.17)/2 ≈ 11.92, plus 1.08, gives 13.
            float outerRadius = (size - tickPen.Width) * 0.5f;

            float innerRadius = outerRadius / KOF_GOLDEN_SECTION;

            // Moving the origin to the centre lets the spoke ends be computed as plain polar
            // coordinates.
            e.Graphics.TranslateTransform(controlWidth * 0.5f, controlHeight * 0.5f);

            for (int i = 0; i < _spokesCount; i++)
            {
                PointF startPoint = new PointF(innerRadius * ((float)Math.Cos(angle)), innerRadius * (float)Math.Sin(angle));
                PointF finishPoint = new PointF(outerRadius * (float)Math.Cos(angle), outerRadius * (float)Math.Sin(angle));

                tickPen.Color = Color.FromArgb((int)alpha, TickColor);

                e.Graphics.DrawLine(tickPen, startPoint, finishPoint);

                // Rotation converts to −1 or +1. Clockwise ticks raise _angle, which turns
                // clockwise on screen because Y points down. Stepping by −increment here therefore
                // places each fainter spoke behind the leading one.
                angle += _angleIncrementR * Convert.ToInt32(Rotation);

                // With 12 spokes the fade step is 255/13 ≈ 19.6, so alpha runs 255, 235.4 and so
                // on down to about 39.2 on the last spoke. The Max call only clamps.
                alpha = Math.Max(alpha - _alphaDecrement, 0);
            }
            tickPen.Dispose();
        }

        /// <summary>
        /// For 12 spokes this gives a step of π/6 and a fade of about 19.6. It then converts
        /// StartAngle from degrees into _angle and repaints.
        /// </summary>
        private void InitMember()
        {
            _angleIncrementR = 2 * Math.PI / _spokesCount;
            _alphaDecrement = DEFAULT_ALPHA_START / (_spokesCount + 1);

            _angle = _startAngle * KOF_CONVERT_ANGLE;
 
            Invalidate();
        }
        #endregion

        /// <summary>
        /// Reads true exactly while the timer is enabled.
        /// </summary>
        public bool Progress
        {
            get
            {
                return _paintTimer.Enabled;
            }
            set
            {
                if (value)
                {
                    Start();
                }
                else
                {
                    Stop();
                }
            }
        }

        private void Start()
        {
            // Each start begins at StartAngle, not where the last run stopped.
            _angle = _startAngle * KOF_CONVERT_ANGLE;

            _paintTimer.Interval = Interval;
            _paintTimer.Enabled = true;
        }

        private void Stop()
        {
            // The current _angle is kept, so the ring stays drawn where it stopped.
            _paintTimer.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion
    }
}
