using System;

namespace Interfaces
{
    /// <summary>
    /// Combines the license overlays into one image.
    /// </summary>
    public interface ILicensingCombinedOverlay
    {
        event EventHandler<OverlayEventArgs> OverlayChanged;
        

        /// <summary>
        /// Diese Funktion liefert ein ggf. vorhandenes Overlay als ImagesEnum
        /// </summary>
        ImagesEnum GetOverlayImage();
        /// <summary>
        /// Diese Funktion ermoeglicht Zugriff auf das ggf vorhandene Overlay als enum
        /// </summary>
        Overlay GetOverlay();

        /// <summary>
        /// Ermittle wessen Bedeutung/Hoehe-/Wichtigkeit der Parameter hat
        /// </summary>
        Overlay GetHigherOverlay(Overlay oldOverlay, Overlay newOverlay);

        /// <summary>
        /// Converts an overlay value into its image enum value.
        /// </summary>
        ImagesEnum OverlayToImage(Overlay overlay);
    }
}
