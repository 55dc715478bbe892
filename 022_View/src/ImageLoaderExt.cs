/*
 * XAML markup extension that turns an ImagesEnum value into a uniformly stretched VisualBrush. The
 * image for each value is an embedded XAML resource whose name is derived from the enum name. It
 * is parsed into a Canvas once and kept in a static cache shared by all instances, and every call
 * wraps the cached Canvas in a new brush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Interfaces;

namespace View {

    public sealed class ImageLoaderExt : MarkupExtension {

        private ImagesEnum mImage;

        private static Dictionary<ImagesEnum, Canvas> sDictionary = new Dictionary<ImagesEnum, Canvas>();

        public ImageLoaderExt() { }

        public ImagesEnum Image {

            get { return mImage; }

            set { mImage = value; }
        }

        public static System.Windows.Media.VisualBrush GetImageFromEnum(ImagesEnum imageNo) {
            // NO_IMAGE yields null without touching the cache or the assembly resources.
            if (imageNo == ImagesEnum.NO_IMAGE) {
                return null;
            }
            System.Windows.Media.VisualBrush brush = null;
            Canvas canvasImage = null;

            try {
                if (sDictionary.ContainsKey(imageNo)) {
                    canvasImage = sDictionary[imageNo];
                }
            } catch (KeyNotFoundException) { }


            if (canvasImage != null) {
                brush = new System.Windows.Media.VisualBrush(canvasImage);
                brush.Stretch = System.Windows.Media.Stretch.Uniform;
                return brush;
            }


            String resourceName = null;
            ImagesEnum anImage = imageNo;

            resourceName = getImageResourceString(anImage);
            if (resourceName != null) {
                canvasImage = GetCanvasFromImage(resourceName);

                if (canvasImage != null) {
                    try {
                        sDictionary.Add(anImage, canvasImage);
                    } catch (ArgumentException) { }
                }
            }
            brush = new System.Windows.Media.VisualBrush(canvasImage);
            brush.Stretch = System.Windows.Media.Stretch.Uniform;
            return brush;
        }

        private static String getImageResourceString(ImagesEnum anImage) {
            // Drops the first character of the enum name and turns underscores into spaces, so a
            // member named _Tool_Icon maps to View.Resources.Images.XAML.Tool Icon.xaml.
            String resourceString = "View.Resources.Images.XAML." + anImage.ToString().Substring(1).Replace('_', ' ') + ".xaml";
            return resourceString;
        }

        private static Canvas GetCanvasFromImage(String resourceString) {

            // Returns null when no resource of that name exists or its root element is not a
            // Canvas; the stream is disposed either way.
            using (Stream stream = Assembly.GetAssembly(typeof(ImageLoaderExt)).
                GetManifestResourceStream(resourceString)) {
                if (stream != null) {
                    Canvas result = XamlReader.Load(stream) as Canvas;
                    if (result != null) {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Evaluated wherever the extension is used in XAML, with Image set from the markup.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return GetImageFromEnum(Image);
        }
    }
}
