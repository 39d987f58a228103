/*
 * Node of a navigation tree: each entry holds the view model it leads to, its label, click command
 * and styling, while SubElements and Parent link entries into a hierarchy.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Dial.PlugInComponents.Model;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate.Model
{
	public class NavigationFrameModel : ViewModelBase
	{
		public ViewModelBase ViewModel { get; set; }

		public string Name { get; set; }
		public ICommand ClickCommand { get; set; }

		public Brush Color { get; set; }
		public SolidColorBrush TextColor { get; set; }
		public Cursor Cursor { get; set; }
		public int Height { get; set; }

		public List<GroupElement> GroupElements { get; set; }

		public List<NavigationFrameModel> SubElements { get; set; }
		public Visibility SubMenuVisibility { get; set; }
		public NavigationFrameModel Parent { get; set; }

		/// <summary>
		/// Starts with a hand cursor, an empty child list and the submenu collapsed; TextColor
		/// stays null.
		/// </summary>
		public NavigationFrameModel(ViewModelBase viewModel, string name, ICommand clickCommand)
		{
			ViewModel = viewModel;
			Name = name;
			ClickCommand = clickCommand;
			Cursor = Cursors.Hand;
			SubElements = new List<NavigationFrameModel>();
			SubMenuVisibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Same as above but also sets TextColor.
		/// </summary>
		public NavigationFrameModel(ViewModelBase viewModel,
			string name,
			ICommand clickCommand,
			SolidColorBrush textColor)
		{
			ViewModel = viewModel;
			Name = name;
			ClickCommand = clickCommand;
			TextColor = textColor;
			Cursor = Cursors.Hand;
			SubElements = new List<NavigationFrameModel>();
			SubMenuVisibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Sets only ViewModel and Parent, so SubElements and Cursor stay null and
		/// SubMenuVisibility keeps the enum default Visible.
		/// </summary>
		public NavigationFrameModel(ViewModelBase viewModel, NavigationFrameModel parent)
		{
			ViewModel = viewModel;
			Parent = parent;
		}
	}
}
