/*
 * Hands out colors in a fixed order: sixteen preset opaque colors first, then pseudo-random light
 * colors from a fixed seed, so the whole sequence repeats identically after each Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Adaptors
{
    public sealed class ColorGenerator : Interfaces.IColorGenerator
    {
        /// <summary>
        /// A fixed seed makes the random colors after the presets the same on every run and after
        /// every Reset.
        /// </summary>
        private const int _SEED = 2;
        private Random _random;
        private List<Color> _sequence;
        private int _index;
        /// <summary>
        /// Alpha value 0xff, so every generated color is fully opaque.
        /// </summary>
        private Byte _A = 0xff;
        public ColorGenerator()
        {
            this._sequence = new List<Color>();
            this.Add(144, 238, 144);
            this.Add(255, 246, 42);
            this.Add(250, 186, 0);

            this.Add(236, 117, 39);
            this.Add(226, 0, 59);
            this.Add(229, 49, 108);

            this.Add(215, 0, 122);
            this.Add(174, 50, 136);
            this.Add(137, 75, 148);

            this.Add(91, 80, 153);
            this.Add(41, 89, 128);
            this.Add(0, 156, 153);

            this.Add(0, 162, 117);
            this.Add(0, 127, 59);
            this.Add(121, 182, 62);

            this.Add(156, 100, 10);
            // Starts at the first preset and creates the Random that later colors come from.
            this.Reset();
        }
        private void Add(Byte r, Byte g, Byte b)
        {
            this._sequence.Add(new Color() { R = r, G = g, B = b, A = this._A });
        }
        public void Reset()
        {
            this._index = 0;
            this._random = new Random(ColorGenerator._SEED);
        }
        /// <summary>
        /// Returns preset colors while _index is below the preset count of 16, then a new random
        /// color on each call; _index keeps counting past the presets.
        /// </summary>
        public Color GetNextColor()
        {
            if (this._index < this._sequence.Count)
            {
                Color c = this._sequence[this._index];
                ++this._index;
                return (c);
            }
            Color cc = this.CreateColor();
            ++this._index;
            return (cc);
        }

        public SolidColorBrush GetNextSolidColorBrush()
        {
            SolidColorBrush scb = new SolidColorBrush(this.GetNextColor());
            return (scb);
        }

        private Color CreateColor()
        {
            Byte[] rgbBytes = new Byte[3];
            // Next(0x80) yields 0 to 127, so each channel lies between 127 and 254, which keeps
            // the generated colors light.
            rgbBytes[0] = (Byte)(this._random.Next(0x80) + 0x7f);
            rgbBytes[1] = (Byte)(this._random.Next(0x80) + 0x7f);
            rgbBytes[2] = (Byte)(this._random.Next(0x80) + 0x7f);
            return (new Color() { A = this._A, R = rgbBytes[0], B = rgbBytes[1], G = rgbBytes[2] });
        }
    }
}
