using System;
using System.Collections.Generic;
using System.Linq;
using Fendavel.MInfraIS2.Info;
using Common;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media;
using ViewHelper;
using System.Windows;
using Visibility = System.Windows.Visibility;


namespace Interfaces
{
    #region Events ------------------------------------------------------------

    /// <summary>
    /// Event to notify of a click on an overlay button.
    /// </summary>
    public sealed class OverlayEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="OverlayEventArgs"/>.
        /// </summary>
        /// <param name="overlay">the <see cref="IOverlay"/> on which the button was clicked.</param>
        /// <param name="overlayImage">the <see cref="ImagesEnum"/> that represents the type of the overlay.</param>
        /// <param name="isPushOnlyOverlayReason">Identifies that it is not user
        /// intention to see this overlay, the overlay is only shown as push.</param>
        public OverlayEventArgs(Overlay overlay, ImagesEnum overlayImage, bool isPushOnlyOverlayReason)
        {
            this.Overlay = overlay;
            this.OverlayImage = overlayImage;
            this.IsPushOnlyOverlayReason = isPushOnlyOverlayReason;
        }

        /// <summary>
        /// Gets the <see cref="Overlay"/> on which the button was clicked.
        /// </summary>
        public Overlay Overlay { get; private set; }

        /// <summary>
        /// Gets the <see cref="ImagesEnum"/> that represents the type of the overlay.
        /// </summary>
        public ImagesEnum OverlayImage { get; private set; }

        /// <summary>
        /// Identifies that it is not user intention to see this overlay, 
        /// the overlay is only shown as push.</summary>
        public bool IsPushOnlyOverlayReason { get; private set; }
    }

    #endregion

    #region CML Data Classes --------------------------------------------------

    /// <summary>
    /// Encapsulates the data that are to be holded by a view concerning a share.
    /// </summary>
    [Serializable]
    public sealed class ShareData : BaseItemData
    {
        #region Properties ----------------------------------------------

        /// <summary>
        /// Gets / privately sets the name of the share.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets / privately sets the netbios name of the containing local network device.
        /// </summary>
        public string NetbiosName { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="Guid"/> of the containing network device.
        /// </summary>
        public Guid NetworkDeviceID { get; private set; }

        /// <summary>
        /// Gets / privately sets the unique ID of that share.
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="MViewType&lt;string&gt;"/>
        /// the comment of this share if given. May be empty.
        /// </summary>
        public MViewType<string> Comment { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="MViewType&lt;Visibility&gt;"/>
        /// hide or show if a comment is given. Should be hidden if comment is null.
        /// </summary>
        public MViewType<Visibility> CommentVisibility { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="MViewType&lt;string&gt;"/>
        /// a formated string, containing the drive volume size,
        /// if this share is a drive root. If this share is no drive root it is <see cref="null"/>.
        /// </summary>
        public MViewType<string> Size { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="MViewType&lt;Visibility&gt;"/> to hide or show if size is given.
        /// </summary>
        public MViewType<Visibility> SizeVisibility { get; private set; }

        /// <summary>
        /// Gets / privately sets the IP address of the device containing the share.
        /// </summary>
        public string IP { get; private set; }

        /// <summary>
        /// Indicates whether the device represented by the containing NetworkDevice
        /// is an extended computer object.
        /// </summary>
        public MViewType<bool> IsComputerExtended { get; private set; }

        /// <summary>
        /// Contains the count of connected network users formatted as a string.
        /// </summary>
        public MViewType<string> CompExtConnectedUser { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="Visibility"/> to hide or show if
        /// connected user is known.
        /// </summary>
        public MViewType<Visibility> CompExtConnectedUserVisibility { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="MViewType&lt;string&gt;"/>
        /// the path of this share if given. May be empty.
        /// </summary>
        public string CompExtPath { get; private set; }

        /// <summary>
        /// Gets / privately sets the <see cref="Visibility"/> to hide or show the Path.
        /// </summary>
        public Visibility CompExtPathVisibility { get; private set; }

        /// <summary>
        /// Gets / privately sets the image type to be shown as overlay of share devices.
        /// </summary>
        public MViewType<ImagesEnum> OverlayImage { get; set; }

        /// <summary>
        /// Gets / privately sets the visibility of the detection part of the device data.
        /// </summary>
        public MViewType<Visibility> VisibilityDetection { get; set; }

        #endregion


        #region Methods -------------------------------------------------

        /// <summary>
        /// Sets the <see cref="Comment"/> and <see cref="CommentVisibility"/>
        /// if a comment text is given.
        /// </summary>
        private void SetComment(string shareComment)
        {
            // A null or empty comment leaves Comment unset and CommentVisibility at the Collapsed
            // default from CreateCommonProperties, so the comment row stays hidden.
            if (String.IsNullOrEmpty(shareComment) == false)
            {
                this.Comment.Value = shareComment;
                this.CommentVisibility.Value = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sets the <see cref="Size"/> and <see cref="SizeVisibility"/>
        /// if a drive root is given.
        /// </summary>
        private void SetSize(ulong freeSpace, ulong totalSize)
        {
            // GetSizeAsString returns null when both sizes are zero, which keeps SizeVisibility
            // Collapsed; a share that is not a drive root therefore shows no size line.
            Size.Value = GetSizeAsString(freeSpace, totalSize);
            if (String.IsNullOrEmpty(Size.Value) == false)
                SizeVisibility.Value = Visibility.Visible;
        }

        /// <summary>
        /// Fills common properties of a <see cref="ShareData"/> object.
        /// </summary>
        /// <param name="networkDeviceID">The <see cref="Guid"/>
        /// of the <see cref="NetworkDevice"/> containing the share.</param>
        private void CreateCommonProperties(Guid networkDeviceID, IUtilities utils, string ip)
        {
            // Must run after Name is assigned, because the ID below is hashed from the device ID
            // plus Name; calling it first would hash a null name and give every share of a device
            // the same ID.
            NetworkDeviceID = networkDeviceID;
            IP = ip;

            // Compose ID...
            
            // (NetworkDeviceID unique) + (name of share device) = (ID)
            ID = utils.GenerateGuid(networkDeviceID.ToString() + Name);

            // Initiate fields not completely filled...
            Comment = new MViewType<string>();
            // Every MViewType is created here before SetComment, SetSize and the constructor
            // bodies write to their Value, so this call has to come before those steps.
            Size = new MViewType<string>();
            CommentVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            SizeVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            CompExtConnectedUser = new MViewType<string>();
            CompExtConnectedUserVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            CompExtPathVisibility = Visibility.Collapsed;

            // The overlay starts with no image and the hidden overlay set to hidden;
            // SetToNotDetected is what switches both to the error state.
            OverlayImage = new MViewType<ImagesEnum>(ImagesEnum.iNone);
            SetHiddenOverlayHidden();

            // Detection details start visible and are only collapsed by SetToNotDetected.
            VisibilityDetection = new MViewType<Visibility>(Visibility.Visible);
        }
        
        /// <summary>
        /// Get a formated string of the size of a drive volume or <see cref="null"/>
        /// if both parameters are zero.
        /// </summary>
        /// <param name="freeSpace"></param>
        /// <param name="totalSize"></param>
        private string GetSizeAsString(ulong freeSpace, ulong totalSize)
        {
            string capacity = null;

            // Zero in both values means no volume information, for example a share that is not a
            // drive root; one non-zero value is enough to print a size.
            if (freeSpace != 0 || totalSize != 0)
            {
                capacity = String.Format(
                    "Size: {0} GB free of {1} GB", 
                    ToGigaByte(freeSpace), 
                    ToGigaByte(totalSize));
            }

            return capacity;
        }

        /// <summary>
        /// Converts bytes to GigaByte (1024*1024*1024=1073741824)
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static ulong ToGigaByte(ulong bytes)
        {
            // Integer division truncates toward zero, so 1610612736 bytes (1.5 GB) shows as 1 and
            // anything under 1073741824 bytes shows as 0.
            return bytes / 1073741824;
        }

        /// <summary>
        /// Copies properties from another object.
        /// </summary>
        /// <param name="shareData">The <see cref="ShareData"/> to copy properties from.</param>
        /// <returns>True if any property has been changed.</returns>
        public bool FillFrom(
            ShareData shareData, 
            IUtilities _utils)
        {
            // Every merge can only set hasChanged, never clear it, so the value returned tells if
            // any property, or the base data, has changed.
            bool hasChanged = false;

            Name = _utils.PropMerge<String>          (Name, shareData.Name, ref hasChanged);
            NetbiosName = _utils.PropMerge<String>   (NetbiosName, shareData.NetbiosName, ref hasChanged);
            // ID is merged like any other property even though it was derived from NetworkDeviceID
            // and Name when the object was created.
            ID = _utils.PropMerge<Guid>              (ID, shareData.ID, ref hasChanged);
            NetworkDeviceID = _utils.PropMerge<Guid> (NetworkDeviceID, shareData.NetworkDeviceID, ref hasChanged);
            IP = _utils.PropMerge<String>            (IP, shareData.IP, ref hasChanged);

            bool hasCommentChanged =        Comment.Merge(shareData.Comment.Value, ref hasChanged);
            bool hasCommentViChanged =      CommentVisibility.Merge(shareData.CommentVisibility.Value, ref hasChanged);
            bool hasSizeChanged =           Size.Merge(shareData.Size.Value, ref hasChanged);
            bool hasSizeViHanged =          SizeVisibility.Merge(shareData.SizeVisibility.Value, ref hasChanged);
            bool hasVisibilitDecChanged =  VisibilityDetection.Merge(shareData.VisibilityDetection.Value, ref hasChanged);

            bool hasOverlayImageChanged =   OverlayImage.Merge(shareData.OverlayImage.Value, ref hasChanged);

            bool hasIsComputerExtended =            IsComputerExtended.Merge(shareData.IsComputerExtended.Value, ref hasChanged);
            bool hasCompExtConnectedUser =          CompExtConnectedUser.Merge(shareData.CompExtConnectedUser.Value, ref hasChanged);
            bool hasCompExtConnectedUserVisibility =    CompExtConnectedUserVisibility.Merge(shareData.CompExtConnectedUserVisibility.Value, ref hasChanged);
            // CompExtPathVisibility is a plain Visibility rather than an MViewType, so it is
            // merged through PropMerge like the plain string and Guid fields above.
            CompExtPathVisibility =                 _utils.PropMerge<System.Windows.Visibility>(CompExtPathVisibility, shareData.CompExtPathVisibility, ref hasChanged);

            base.FillFrom(shareData, ref hasChanged);

            return hasChanged;
        }

        /// <summary>
        /// Detection failed, hide all known details.
        /// </summary>
        public void SetToNotDetected()
        {
            // Only visibilities and the overlay change here; Size, Comment and the connected-user
            // text keep their values, so a later merge or reset can show them again.
            VisibilityDetection.Value = Visibility.Collapsed;
            OverlayImage.Value = ImagesEnum.i92_Fehler;
            SetHiddenOverlayError();
            CompExtConnectedUserVisibility.Value = Visibility.Collapsed;
            SizeVisibility.Value = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the name from the netbios name or
        /// returns the IP string otherwise.
        /// </summary>
        /// <returns>a untexted device name for pop</returns>
        public string GetBestDeviceName4Explorer()
        {
            // An empty NetbiosName counts as missing, so shares built from NBShare, which never
            // set it, always fall back to the IP address.
            if (!String.IsNullOrEmpty(NetbiosName))
                return NetbiosName;

            return IP;
        }

        #endregion

        #region Constructors --------------------------------------------

        /// <summary>
        /// Fills the MViewType class with data if you want to detect local shares.
        /// </summary>
        /// <param name="share"><see cref="Fendavel.MInfraIS2.Info.Local_Share"/> object
        /// to show some information in graphical view.</param>
        /// <param name="networkDeviceID">The <see cref="Guid"/>
        /// of the <see cref="NetworkDevice"/> containing the share.</param>
        public ShareData(Local_Share share, Guid networkDeviceID, IUtilities utils, String ip, String nbName)
        {
            Name = share.Name;
            NetbiosName = nbName;
            // Local shares are always treated as extended computer objects, which is why this
            // constructor alone fills the connected-user and path fields.
            IsComputerExtended = new MViewType<Boolean>(true);

            // NetbiosName and Name are assigned first because CreateCommonProperties uses Name to
            // build the ID.
            CreateCommonProperties(networkDeviceID, utils, ip);
            SetComment(share.Description);
            SetSize(share.iFreeSpace, share.iSize);
            // The connected-user row is always shown for local shares, even when
            // CurrentConnectedUser is zero.
            CompExtConnectedUser.Value = "Connected users: " + share.CurrentConnectedUser;
            CompExtConnectedUserVisibility.Value = Visibility.Visible;
            CompExtPath = share.Path;
            // The "Path: " prefix is added only when a path exists, so CompExtPath holds null, an
            // empty string or the prefixed text.
            if (!String.IsNullOrEmpty(CompExtPath))
            {
                CompExtPath = "Path: " + CompExtPath;
                CompExtPathVisibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills the MViewType class with data if you want to detect shares of IPDevice objects.
        /// </summary>
        /// <param name="share"><see cref="Fendavel.MInfraIS2.Info.NBShare"/> object
        /// to show some information in graphical view.</param>
        /// <param name="networkDeviceID">The <see cref="Guid"/>
        /// of the <see cref="NetworkDevice"/> containing the share.</param>
        public ShareData(NBShare share, Guid networkDeviceID, IUtilities utils, String ip)
        {
            // NetbiosName is never set here, so it stays null and GetBestDeviceName4Explorer
            // returns the IP for these shares.
            Name = share.Name;
            IsComputerExtended = new MViewType<Boolean>(false);

            CreateCommonProperties(networkDeviceID, utils, ip);
            SetComment(share.Comment);
            // The casts to ulong turn a negative value into a very large number instead of
            // throwing, as long as the code is not compiled as checked.
            SetSize((ulong)share.FreeBytesAvailable, (ulong)share.TotalNumBytes);
        }

        #endregion
    }
    #endregion

    #region OtherEvents -------------------------------------------

    /// <summary>
    /// Event sent to observers if main window has become visible
    /// but details are not refreshed.
    /// </summary>
    public sealed class BrowserBecameVisibleEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="BrowserBecameVisibleEventArgs"/>.
        /// </summary>
        /// <param name="webviewShouldFocus">States if the webview should get the focus
        /// on visibility. True -> focus.</param>
        public BrowserBecameVisibleEventArgs(Boolean webviewShouldFocus)
        {
            this.WebviewShouldFocus = webviewShouldFocus;
        }

        /// <summary>
        /// States if the webview should get the focus on visibility.
        /// True -> focus.
        /// </summary>
        public Boolean WebviewShouldFocus { get; set; }
    }

    /// <summary>
    /// Event to notify a log window to update it's textbox.
    /// </summary>
    public sealed class LogEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="LogEventArgs"/>.
        /// </summary>
        /// <param name="text">The text to show.</param>
        public LogEventArgs(string text)
        {
            this.Text = text;
        }

        /// <summary>
        /// Gets or sets the Text to show in a textbox control object.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Event to notify a web browser to reload it's content.
    /// </summary>
    public sealed class RefreshBrowserEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="RefreshBrowserEventArgs"/>.
        /// </summary>
        /// <param name="doReloadnoHome">True if the web page is no home page,
        /// otherwise false.</param>
        /// <param name="reloadUrlMustContainThis">Shows if only urls containing
        /// a special text should get reloaded.</param>
        /// <param name="doOnlyIfHidden">Only full reload if url is hidden.
        /// Otherwise only relaod the partial part of the page if any exists.</param>
        public RefreshBrowserEventArgs(bool doReloadnoHome, string reloadUrlMustContainThis, bool doOnlyIfHidden)
        {
            this.DoReloadnoHome = doReloadnoHome;
            this.ReloadUrlMustContainThis = reloadUrlMustContainThis;
            this.DoOnlyIfHidden = doOnlyIfHidden;
        }

        /// <summary>
        /// Gets or sets a text that must be inside every url to chose relaod.
        /// </summary>
        public string ReloadUrlMustContainThis { get; set; }

        /// <summary>
        /// Gets or sets a bool that states if web page is home page;
        /// true -> reload must be forced otherwise page won't be changed.
        /// </summary>
        public bool DoReloadnoHome { get; set; }

        /// <summary>
        /// Gets or sets a bool that states if a full reload should be
        /// made of the page, and the page should get visbile
        /// after the reload process. If false or by default a fast reload will be made,
        /// which reloads only a partial page if any, otherwise the page won't get visible.
        /// </summary>
        public bool DoOnlyIfHidden { get; set; }
    }

    /// <summary>
    /// Event that transfers how many data point are currently shown in a chart line.  
    /// </summary>
    public sealed class LineShownEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="LineShownEventArgs"/>.
        /// </summary>
        /// <param name="noPoints">How many data points are shown in chart line.</param>
        public LineShownEventArgs(int noPoints)
        {
            this.NoDataPoints = noPoints;
        }

        /// <summary>
        /// Gets the noDataPoints.
        /// </summary>
        public int NoDataPoints { get; private set; }
    }

    /// <summary>
    /// Event that sends the notification that is to be shown as text to the customer.
    /// </summary>
    public sealed class NotificationChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="NotificationChangedEventArgs"/>.
        /// </summary>
        /// <param name="notification">The <see cref="INotification"/> to show.</param>
        public NotificationChangedEventArgs(INotification notification)
        {
            this.Notification = notification;
        }

        /// <summary>
        /// Gets the <see cref="INotification"/> that is to be shown as text.
        /// </summary>
        public INotification Notification { get; private set; }
    }

    #endregion



    /// <summary>
    /// Define a Chart Line that always has a fixed count of data values.
    /// </summary>
    public sealed class ChartLine : INotifyPropertyChanged, IChartLine
    {
        #region Fields

        /// <summary>
        /// Defines how many data points can be shown in a chart line.
        /// </summary>
        private int _maxValues = 500;

        /// <summary>
        /// Color and ID are set only in the constructor; neither has a setter.
        /// </summary>
        private System.Windows.Media.Brush _color;

        private Guid _id;
        #endregion

        #region Public methods --------------------------------

        /// <summary>
        /// Creates a new instance of <see cref="ChartLine"/>.
        /// </summary>
        /// <param name="color">Defines the of the line in chart area.</param>
        /// <param name="maxValues">Defines how many data points can be shown in a chart line.</param>
        public ChartLine(Guid id, Brush color, int maxValues)
        {
            // The maxValues argument overrides the 500 default. AddValue only ever removes one
            // value per call, so the list keeps at most this many entries only while Values is
            // changed through AddValue alone.
            _maxValues = maxValues;
            _id = id;
            _color = color;
            // Values has a public setter; a list assigned from outside can be longer than
            // _maxValues, and then AddValue removes only one old entry per call.
            Values = new List<double>();
            
        }

        /// <summary>
        /// Gets or sets the Values that are to be shown in the chart area.
        /// </summary>
        public List<double> Values { get; set; }

        /// <summary>
        /// Gets the color of this line.
        /// </summary>
        public System.Windows.Media.Brush Color
        {
            get { return _color; }
        }

        /// <summary>
        /// Gets the ID of the line.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
        }

        #region IChartLine Member

        /// <summary>
        /// Adds a value to the values list.
        /// </summary>
        /// <param name="value">The data value.</param>
        public void AddValue(double value)
        {
            // When the line is full, the oldest value at index 0 is dropped before the new value
            // is appended, so the line scrolls. RemoveAt(0) shifts the whole list, which makes
            // each add cost O(n).
            if (Values.Count >= _maxValues)
                Values.RemoveAt(0);
            
            Values.Add(value);
        }

        #endregion

        #endregion

        #region Event INotifyPropertyChanged ----------------------------

        /// <summary>
        /// The event to signal notification of changed properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        public void RaiseINotifyPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, null);
        }

        #endregion       

        #region Event LineShown -------------------------------------

        /// <summary>
        /// The event to signal how many data are currently shown in a chart line.
        /// </summary>
        public event EventHandler<LineShownEventArgs> LineShown;

        /// <summary>
        /// Raise the <see cref="LineShownEventArgs"/> event.
        /// </summary>
        /// <param name="noPoints">How many data points are shown in a line.</param>
        public void RaiseLineShown(int noPoints)
        {
            // Returns without doing anything when no handler is attached; the handler is read
            // twice, so a handler removed on another thread between the check and the call is not
            // guarded against.
            if (LineShown == null)
                return;

            LineShown(this, new LineShownEventArgs(noPoints));
        }

        #endregion

    }
}
