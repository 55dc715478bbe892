/*
 * Holds the values a connection overview header displays, each wrapped in an MViewType and given a
 * starting value here. The constructor sets an offline starting state, and the chart binding gets
 * a fixed label and scale minimum.
 */
using System.Windows;
using ViewHelper;
using View.Controls;
using Interfaces;

namespace Item.Header
{
	public sealed class ConnectionOverviewData
	{
		/// <summary>
		/// Starts from the offline state: offline image and text, no connection-type or router
		/// image, null texts, and every visibility flag Hidden.
		/// </summary>
		public ConnectionOverviewData()
		{
			OnlineState_Image = new MViewType<ImagesEnum>(ImagesEnum.OnlineState_OffLine);
			NetworkConnType_Image = new MViewType<ImagesEnum>(ImagesEnum.NoImage);
			Router_Image = new MViewType<ImagesEnum>(ImagesEnum.NoImage);
			OnlineState_Text = new MViewType<string>("StrMOffLine");
			NetworkConnType_Text = new MViewType<string>(null);
			Router_Text = new MViewType<string>(null);
			ConnectionUptime = new MViewType<string>(null);
			IPAddress = new MViewType<string>(null);
			// In WPF, Hidden keeps each element's layout space reserved, unlike Collapsed.
			NMCommandVisibility = new MViewType<Visibility>(Visibility.Hidden);
			NMUnavailableVisibility = new MViewType<Visibility>(Visibility.Hidden);
			InetOptionsVisibility = new MViewType<Visibility>(Visibility.Hidden);
			OnlineConnectionVisibility = new MViewType<Visibility>(Visibility.Hidden);
			GateWayVisibility = new MViewType<Visibility>(Visibility.Hidden);
			AdapterVisibility = new MViewType<Visibility>(Visibility.Hidden);
			StateVisibility = new MViewType<Visibility>(Visibility.Hidden);
			// default(ImagesEnum) is whichever enum member has the value zero, which need not be
			// the NoImage used above.
			StateImage = new MViewType<ImagesEnum>(default(ImagesEnum));
			// The parameterless constructor is used here, while the other text wrappers are given
			// null explicitly.
			StateText = new MViewType<string>();
			LineChartBinding = new LineChartCtrlBinding();
			// These writes go into members of the binding, so they must follow its creation on the
			// line above.
			LineChartBinding.Description.Value = "Data usage in MB";
			LineChartBinding.ScaleMin.Value = "1.0";
		}

		/// <summary>
		/// Every property has a public setter, so a whole wrapper can be replaced; a reference
		/// taken earlier still points at the old wrapper.
		/// </summary>
		public MViewType<ImagesEnum> OnlineState_Image { get; set; }
		public MViewType<ImagesEnum> NetworkConnType_Image { get; set; }
		public MViewType<ImagesEnum> Router_Image { get; set; }

		public MViewType<string> OnlineState_Text { get; set; }
		public MViewType<string> NetworkConnType_Text { get; set; }
		public MViewType<string> Router_Text { get; set; }

		public MViewType<string> ConnectionUptime { get; set; }
		public MViewType<string> IPAddress { get; set; }

		public MViewType<Visibility> NMCommandVisibility { get; set; }
		public MViewType<Visibility> NMUnavailableVisibility { get; set; }
		public MViewType<Visibility> InetOptionsVisibility { get; set; }

		public MViewType<Visibility> OnlineConnectionVisibility { get; set; }
		public MViewType<Visibility> GateWayVisibility { get; set; }
		public MViewType<Visibility> AdapterVisibility { get; set; }
		public MViewType<Visibility> StateVisibility { get; set; }
		public MViewType<string> StateText { get; set; }

		public MViewType<ImagesEnum> StateImage { get; set; }
		
		public LineChartCtrlBinding LineChartBinding { get; set; }

		};}
