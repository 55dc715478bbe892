/*
 * Holds the view data of the social browser item: the browser adaptor and the engine adaptor
 * wrapped for binding, a state image, and two text lists with the newest entry first. The
 * constructor subscribes to the adaptor's state, log and message events. Log and message texts are
 * queued onto the GUI dispatcher, while state changes set the overlay and image on the thread that
 * raised the event.
 */
using ViewHelper;
using Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Threading;
namespace Item
{
    public sealed class FacebookItemData : BaseItemData
    {
        /// <summary>
        /// Dispatcher through which every insert into the two text lists is queued.
        /// </summary>
        private Dispatcher _guiDispatcher;

        #region FacebookItemData

        public FacebookItemData(ISocialBrowserAdaptor facebookAdaptor,
                                ICefSharpAdapter cefSharpAdapter,
                                Dispatcher guiDispatcher)
        {
            _guiDispatcher = guiDispatcher;
            StateImage = new MViewType<ImagesEnum>(ImagesEnum.Standard);

            FacebookAdaptor = new MViewType<ISocialBrowserAdaptor>(facebookAdaptor);
            // The handlers stay on the adaptor passed in here; assigning FacebookAdaptor later
            // does not move them.
            FacebookAdaptor.Value.StateChanged += facebookAdaptor_StateChanged;

            CefSharpAdapter = new MViewType<ICefSharpAdapter>(cefSharpAdapter);

            FacebookAdaptor.Value.LogChanged += new System.EventHandler<LogEventArgs>(FacebookAdaptor_LogChanged);
            logListCtrlMsg = new ObservableCollection<string>();
            FacebookAdaptor.Value.MessageChanged += new System.EventHandler<LogEventArgs>(facebookAdaptor_MessageChanged);
            messageListCtrlMsg = new ObservableCollection<string>();
        }

        /// <summary>
        /// BeginInvoke queues the insert and returns at once, and inserting at index 0 keeps the
        /// newest text first; the message handler works the same way.
        /// </summary>
        void FacebookAdaptor_LogChanged(object sender, LogEventArgs e)
        {
            _guiDispatcher.BeginInvoke(new System.Action(() =>
            {
                logListCtrlMsg.Insert(0, e.Text);
            }));
        }
            
        void facebookAdaptor_MessageChanged(object sender, LogEventArgs e)
        {
            var t = _guiDispatcher.BeginInvoke(new System.Action(() =>
            {
                messageListCtrlMsg.Insert(0, e.Text);
            }));
        }

        /// <summary>
        /// Reads the notification from the adaptor rather than from the event data. None and any
        /// unlisted value hide the overlay and show the standard image, while Info and Attention
        /// each set their own overlay and image.
        /// </summary>
        void facebookAdaptor_StateChanged(object sender, System.EventArgs e)
        {
            switch (FacebookAdaptor.Value.GetNotification())
            {
                case SocialBrowserNotificationType.None:
                    this.SetHiddenOverlayHidden();
                    StateImage.Value = ImagesEnum.Standard;
                    break;
                case SocialBrowserNotificationType.Info:
                    this.SetHiddenOverlayInfo();
                    StateImage.Value = ImagesEnum.SocialPossibleChanges;
                    break;
                case SocialBrowserNotificationType.Attention:
                    this.SetHiddenOverlayAttention();
                    StateImage.Value = ImagesEnum.SocialWarning;
                    break;
                default:
                    this.SetHiddenOverlayHidden();
                    StateImage.Value = ImagesEnum.Standard;
                    break;
            }
        }
        #endregion FacebookItemData

        #region Properties

        private MViewType<ISocialBrowserAdaptor> _facebookAdaptor;
        public MViewType<ISocialBrowserAdaptor> FacebookAdaptor
        {
            get { return _facebookAdaptor; }
            set { _facebookAdaptor = value; }
        }

        private MViewType<ICefSharpAdapter> _cefSharpAdapter;
        public MViewType<ICefSharpAdapter> CefSharpAdapter
        {
            get { return _cefSharpAdapter; }
            set { _cefSharpAdapter = value; }
        }

        private MViewType<ImagesEnum> _state;
        public MViewType<ImagesEnum> StateImage
        {
            get { return _state; }
            set { _state = value; }
        }

        private ObservableCollection<string> _messageListCtrlMsg;
        public ObservableCollection<string> messageListCtrlMsg
        {
            get { return _messageListCtrlMsg; }
            set { _messageListCtrlMsg = value; }
        }

        private ObservableCollection<string> _logListCtrlMsg;
        public ObservableCollection<string> logListCtrlMsg
        {
            get { return _logListCtrlMsg; }
            set { _logListCtrlMsg = value; }
        }

        #endregion Properties

    }
}
