// Stand-in for UnityEngine.ParticleSystem and its modules (engine particles; none are simulated).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its play state and module settings. Modules are views onto the system, as in the
    /// engine: `var main = ps.main; main.duration = 2;` changes the system.
    /// </summary>
    public class ParticleSystem : Component
    {
        private float duration = 5f;
        private float simulationSpeed = 1f;
        private MinMaxCurve startLifetime = 5f;
        private MinMaxGradient startColor = Color.white;
        private Mesh shapeMesh;
        private MinMaxCurve velocityY;

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        /// <summary>
        /// Only the flags change here and nothing is emitted; Unity's Play also starts child
        /// systems unless told otherwise.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                isPaused = true;
            }
        }

        /// <summary>
        /// An empty body: no particles exist in this stub, while Unity removes every live particle.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>The main module's settings.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get => system.duration; set => system.duration = value; }
            public float simulationSpeed { get => system.simulationSpeed; set => system.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        /// <summary>The emission shape's settings.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Mesh mesh { get => system.shapeMesh; set => system.shapeMesh = value; }
        }

        /// <summary>The velocity-over-lifetime settings.</summary>
        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve y { get => system.velocityY; set => system.velocityY = value; }
        }

        /// <summary>A value that is a constant, a curve, or a random pick between two constants.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;
            [SerializeField] private AnimationCurve m_Curve;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = constant;
                m_ConstantMax = constant;
                m_Curve = null;
            }

            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }

            public float Evaluate(float time) => Evaluate(time, 1f);

            /// <summary>lerpFactor picks between the two constants (TwoConstants mode).</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Curve:
                        // The curve value comes back unscaled here; Unity multiplies it by the
                        // curve multiplier.
                        return m_Curve != null ? m_Curve.Evaluate(time) : m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants:
                        return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    // TwoCurves also lands here and gives the max constant; Unity instead blends
                    // its min and max curves by lerpFactor.
                    default:
                        return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A colour setting (a single colour here).</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    /// <summary>How a MinMaxCurve is evaluated.</summary>
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }
}
