using System;
using System.Windows.Media;

namespace Interfaces
{
    /// <summary>
    /// A colour that can be serialized (Color itself is not): its A, R, G and B bytes.
    /// </summary>
    [Serializable]
    public sealed class SerializableColor
    {
        private byte m_A;
        private byte m_R;
        private byte m_G;
        private byte m_B;

        public SerializableColor(Color color)
        {
            m_A = color.A;
            m_R = color.R;
            m_G = color.G;
            m_B = color.B;
        }

        public Color GetAsColor()
        {
            return Color.FromArgb(m_A, m_R, m_G, m_B);
        }
    }
}
