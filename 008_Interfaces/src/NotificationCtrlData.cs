/*
 * Binds one notification to a view and also serves as the command for the view's buttons. Execute
 * passes this instance to the open or close callback given at construction, chosen by the string
 * parameter, and Dispose drops both callbacks.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Interfaces
{
    public sealed class NotificationCtrlData : IDisposable, ICommand
    {
        private NotificationAction m_closeAction;

        private NotificationAction m_moreInformationAction;

        public NotificationCtrlData(string id, string text,
            string linkText, string url,
            ImagesEnum image,
            NotificationAction openAction,
            NotificationAction closeAction)
        {
            Id = id;
            Text = text;
            LinkText = linkText;
            LinkUrl = url;

            // A null or empty link text hides the link; any other text shows it.
            if (string.IsNullOrEmpty(linkText))
                LinkVisibility = Visibility.Collapsed;
            else
                LinkVisibility = Visibility.Visible;

            Image = image;
            
            m_moreInformationAction = openAction;
            m_closeAction = closeAction;
        }

        /// <summary>
        /// Copies only id, link and text; LinkVisibility and Image keep their type defaults, which
        /// for Visibility means Visible.
        /// </summary>
        public NotificationCtrlData(INotification notification, NotificationAction openAction, NotificationAction closeAction)
        {
            Id = notification.Id;
            LinkText = notification.LinkText;
            LinkUrl = notification.LinkUrl;
            Text = notification.Text;
            m_moreInformationAction = openAction;
            m_closeAction = closeAction;
        }

        public string Id { get; set; }

        public string Text { get; set; }

        public string LinkText { get; set; }

        public string LinkUrl { get; set; }

        public Visibility LinkVisibility { get; set; }

        public ImagesEnum Image { get; set; }

        public Visibility Visibility { get { return Visibility.Visible; } }

        #region ICommand

        /// <summary>
        /// Always true, so the command is enabled for every parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A non-string parameter becomes null and, like any text other than "Open" or "Close",
            // does nothing; the matching callback must be set, and after Dispose it is null.
            var par = parameter as string;

            if (par == "Open")
                m_moreInformationAction(this);
            else if(par == "Close")
                m_closeAction(this);
        }

        #endregion

        public void Dispose()
        {
            m_moreInformationAction = null;
            m_closeAction = null;
        }
    }
}
