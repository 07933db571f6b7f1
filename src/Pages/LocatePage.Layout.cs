/*
 * Builds the locate screen in code: a full-size map overlaid by a draggable store panel bound to a
 * LocateViewModel.
 */
namespace DrareVia.Pages
{
	using System.Collections.Generic;

	using DrareVia.CustomControls;
	using DrareVia.ViewModels;
	using DrareVia.Views.Custom;

	using Xamarin.Forms;

	public partial class LocatePage : BasePage
	{
		private void InitializeComponent()
		{
			var customMap = new CustomMap();
			var pancakeView = new PancakeView();
			var rootLayout = new RelativeLayout();

			Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("map", customMap);
			if (customMap.StyleId == null)
				customMap.StyleId = "map";
			nameScope.RegisterName("MyDraggableView", pancakeView);
			if (pancakeView.StyleId == null)
				pancakeView.StyleId = "MyDraggableView";
			map = customMap;
			MyDraggableView = pancakeView;

			SetDynamicResource(VisualElement.BackgroundColorProperty, "GreyBG");

			// Title view
			var titleView = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 5d
			};
			titleView.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteBgColor");
			var headerImage = new Image
			{
				Margin = new Thickness(10d),
				HorizontalOptions = LayoutOptions.Center
			};
			var headerSource = new FileImageSource();
			headerSource.SetBinding(FileImageSource.FileProperty, "LANTALIAHeader");
			headerImage.Source = headerSource;
			var headerHeight = new OnPlatform<double>();
			headerHeight.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = "30" });
			headerHeight.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = "30" });
			headerImage.HeightRequest = headerHeight;
			titleView.Children.Add(headerImage);
			NavigationPage.SetTitleView(this, titleView);

			BindingContext = new LocateViewModel();

			var settingsItem = new ToolbarItem
			{
				Text = "",
				IconImageSource = "SettingsIcon.png",
				Order = ToolbarItemOrder.Primary,
				Priority = 0
			};
			settingsItem.Clicked += Settings_Clicked;
			ToolbarItems.Add(settingsItem);

			// Map
			rootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			rootLayout.Margin = new Thickness(0d, -48d, 0d, 0d);
			rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			RelativeLayout.SetHeightConstraint(customMap, Constraint.RelativeToParent(parent => parent.Height));
			RelativeLayout.SetWidthConstraint(customMap, Constraint.RelativeToParent(parent => parent.Width));
			((ICollection<View>)rootLayout.Children).Add(customMap);

			// Draggable panel
			pancakeView.SetDynamicResource(VisualElement.BackgroundColorProperty, "MapBarBG");
			pancakeView.SetValue(PancakeView.BorderThicknessProperty, 1f);
			pancakeView.SetValue(PancakeView.BorderColorProperty, Color.Gray);
			pancakeView.Padding = new Thickness(0d);
			pancakeView.Margin = new Thickness(10d, 0d, 10d, 0d);
			pancakeView.VerticalOptions = LayoutOptions.End;
			pancakeView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(10, 10, 0, 0));
			pancakeView.HorizontalOptions = LayoutOptions.FillAndExpand;
			pancakeView.HeightRequest = 120d;
			RelativeLayout.SetHeightConstraint(pancakeView, Constraint.RelativeToParent(parent => parent.Height));
			RelativeLayout.SetWidthConstraint(pancakeView, Constraint.RelativeToParent(parent => parent.Width));

			var panelLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

			// Flyout handle
			var flyoutGrid = new Grid();
			Grid.SetRow(flyoutGrid, 0);
			flyoutGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "MapBarBG");
			flyoutGrid.MinimumHeightRequest = 50d;
			var flyoutTap = new TapGestureRecognizer();
			flyoutTap.Tapped += TapGestureRecognizer_Tapped;
			flyoutGrid.GestureRecognizers.Add(flyoutTap);
			var flyoutSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Up | SwipeDirection.Down };
			flyoutSwipe.Swiped += SwipeGestureRecognizer_Swiped;
			flyoutGrid.GestureRecognizers.Add(flyoutSwipe);

			var flyoutLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			flyoutLayout.SetBinding(VisualElement.IsVisibleProperty, "IsTappable");
			var flyoutLabel = new Label
			{
				TextColor = Color.White,
				FontFamily = "BeatriceSemibold",
				HorizontalTextAlignment = TextAlignment.Center
			};
			flyoutLabel.SetBinding(Label.TextProperty, "FlyoutText");
			flyoutLayout.Children.Add(flyoutLabel);
			var hatImage = new Image { HeightRequest = 12d };
			hatImage.SetBinding(Image.SourceProperty, "HatIcon");
			flyoutLayout.Children.Add(hatImage);
			flyoutGrid.Children.Add(flyoutLayout);
			panelLayout.Children.Add(flyoutGrid);

			var panelContent = new StackLayout
			{
				BackgroundColor = Color.White,
				Padding = new Thickness(5d, 0d, 5d, 10d),
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Store header
			var storeHeader = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10d)
			};
			storeHeader.SetBinding(VisualElement.IsVisibleProperty, "IsStoreHeaderVisibile");
			var storeHeaderGrid = new Grid();
			storeHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
			storeHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			storeHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			var storeHeaderInfo = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(storeHeaderInfo, 0);
			var storeHeaderName = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontFamily = "BeatriceSemibold",
				FontSize = 18d,
				TextColor = Color.Black
			};
			storeHeaderName.SetBinding(Label.TextProperty, "Store.DisplayName");
			storeHeaderInfo.Children.Add(storeHeaderName);
			var storeHeaderOpenNow = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
			storeHeaderOpenNow.SetBinding(Label.TextProperty, "Store.OpenNowText");
			storeHeaderOpenNow.SetDynamicResource(Label.TextColorProperty, "MapOpenTextColor");
			storeHeaderInfo.Children.Add(storeHeaderOpenNow);
			storeHeaderGrid.Children.Add(storeHeaderInfo);

			var headerDirections = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(headerDirections, 1);
			var headerDirectionsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			headerDirectionsTap.Tapped += Directions_Clicked;
			headerDirections.GestureRecognizers.Add(headerDirectionsTap);
			headerDirections.Children.Add(new Image { Source = "delivery", HeightRequest = 30d });
			headerDirections.Children.Add(new Label
			{
				Text = "Directions",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 8d,
				TextColor = Color.Black,
				FontFamily = "BeatriceSemibold"
			});
			storeHeaderGrid.Children.Add(headerDirections);

			var headerCall = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(headerCall, 2);
			var headerCallTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			headerCallTap.Tapped += Call_Clicked;
			headerCall.GestureRecognizers.Add(headerCallTap);
			headerCall.Children.Add(new Image { Source = "call", HeightRequest = 30d });
			headerCall.Children.Add(new Label
			{
				Text = "Call",
				FontSize = 8d,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				FontFamily = "BeatriceSemibold"
			});
			storeHeaderGrid.Children.Add(headerCall);
			storeHeader.Children.Add(storeHeaderGrid);
			panelContent.Children.Add(storeHeader);

			// Search
			var searchLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.White
			};
			searchLayout.SetBinding(VisualElement.IsVisibleProperty, "IsSearchVisibile");
			var searchGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
			searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });
			searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

			var searchBar = new SearchBar();
			Grid.SetColumn(searchBar, 0);
			searchBar.Focused += SearchBar_Focused;
			searchBar.Unfocused += SearchBar_Unfocused;
			searchBar.HorizontalOptions = LayoutOptions.StartAndExpand;
			searchBar.Placeholder = "Suburb or postcode";
			searchBar.SetDynamicResource(SearchBar.PlaceholderColorProperty, "SearchBoxTextGB");
			searchBar.FontFamily = "BeatriceRegularItalic";
			searchBar.SetBinding(SearchBar.TextProperty, "SearchTerm");
			searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
			searchBar.BackgroundColor = Color.White;
			searchBar.TextColor = Color.Black;
			searchGrid.Children.Add(searchBar);

			var locateLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetColumn(locateLayout, 1);
			var locateTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			locateTap.Tapped += Locate_Clicked;
			locateLayout.GestureRecognizers.Add(locateTap);
			locateLayout.Children.Add(new Image
			{
				Source = "cursor",
				HeightRequest = 32d,
				WidthRequest = 32d,
				Aspect = Aspect.AspectFit
			});
			searchGrid.Children.Add(locateLayout);
			searchLayout.Children.Add(searchGrid);
			panelContent.Children.Add(searchLayout);

			// Store detail
			var storeDetail = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10d)
			};
			storeDetail.SetBinding(VisualElement.IsVisibleProperty, "IsStoreDetailVisibile");

			var storeInfoLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var storeIcon = new FFImageLoading.Forms.CachedImage
			{
				Aspect = Aspect.AspectFill,
				FadeAnimationEnabled = true,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 30d,
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("LANTALIAIcon"),
				VerticalOptions = LayoutOptions.Center
			};
			storeInfoLayout.Children.Add(storeIcon);

			var storeInfoText = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(5d),
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var storeName = new Label
			{
				FontFamily = "BeatriceSemibold",
				TextColor = Color.Black,
				FontSize = 16d
			};
			storeName.SetBinding(Label.TextProperty, "Store.DisplayName");
			storeInfoText.Children.Add(storeName);
			var storeAddress = new Label
			{
				FontFamily = "BeatriceRegularItalic",
				TextColor = Color.Black,
				FontSize = 12d,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			storeAddress.SetBinding(Label.TextProperty, "Store.Address");
			storeInfoText.Children.Add(storeAddress);
			storeInfoLayout.Children.Add(storeInfoText);
			storeDetail.Children.Add(storeInfoLayout);

			var actionsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10d, 8d, 10d, 0d),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var directionsLayout = new StackLayout
			{
				Padding = new Thickness(10d),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var directionsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			directionsTap.Tapped += Directions_Clicked;
			directionsLayout.GestureRecognizers.Add(directionsTap);
			directionsLayout.Children.Add(new Image { Source = "delivery", HeightRequest = 30d });
			directionsLayout.Children.Add(new Label
			{
				Text = "Directions",
				FontFamily = "BeatriceSemibold",
				TextColor = Color.Black,
				FontSize = 12d,
				HorizontalTextAlignment = TextAlignment.Center
			});
			actionsLayout.Children.Add(directionsLayout);

			var callLayout = new StackLayout
			{
				Padding = new Thickness(10d),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			var callTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			callTap.Tapped += Call_Clicked;
			callLayout.GestureRecognizers.Add(callTap);
			callLayout.Children.Add(new Image { Source = "call", HeightRequest = 30d });
			callLayout.Children.Add(new Label
			{
				Text = "Call",
				FontFamily = "BeatriceSemibold",
				TextColor = Color.Black,
				FontSize = 12d,
				HorizontalTextAlignment = TextAlignment.Center
			});
			actionsLayout.Children.Add(callLayout);

			var shareLayout = new StackLayout
			{
				Padding = new Thickness(10d),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			var shareTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			shareTap.Tapped += Share_Clicked;
			shareLayout.GestureRecognizers.Add(shareTap);
			shareLayout.Children.Add(new Image { Source = "shareIcon", HeightRequest = 30d });
			shareLayout.Children.Add(new Label
			{
				Text = "Share",
				FontFamily = "BeatriceSemibold",
				TextColor = Color.Black,
				FontSize = 12d,
				HorizontalTextAlignment = TextAlignment.Center
			});
			actionsLayout.Children.Add(shareLayout);

			var favouriteLayout = new StackLayout
			{
				Padding = new Thickness(10d),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			var favouriteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			favouriteTap.Tapped += Fav_Clicked;
			favouriteLayout.GestureRecognizers.Add(favouriteTap);
			var favouriteImage = new Image { HeightRequest = 30d };
			favouriteImage.SetBinding(Image.SourceProperty, "FavIcon");
			favouriteLayout.Children.Add(favouriteImage);
			favouriteLayout.Children.Add(new Label
			{
				Text = "Favourite",
				FontFamily = "BeatriceSemibold",
				TextColor = Color.Black,
				FontSize = 12d,
				HorizontalTextAlignment = TextAlignment.Center
			});
			actionsLayout.Children.Add(favouriteLayout);
			storeDetail.Children.Add(actionsLayout);

			// Opening hours
			var openingHoursHeader = new StackLayout { Padding = new Thickness(0d) };
			openingHoursHeader.Children.Add(new Label
			{
				Text = "Opening Hours.",
				TextColor = Color.Black,
				FontFamily = "BeatriceSemibold",
				FontSize = 20d
			});
			storeDetail.Children.Add(openingHoursHeader);

			var openingHoursLayout = new StackLayout();
			var openingHoursList = new ListView();
			openingHoursList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Store.OpeningHours");
			openingHoursList.SeparatorVisibility = SeparatorVisibility.None;
			openingHoursList.BackgroundColor = Color.White;
			var openingHoursTemplate = new DataTemplate();
			var openingHoursTemplateLoader = new OpeningHoursTemplate();
			openingHoursTemplateLoader.parentValues = new object[] { openingHoursTemplate, openingHoursList, openingHoursLayout, storeDetail, panelContent, panelLayout, pancakeView, rootLayout, this };
			openingHoursTemplateLoader.root = this;
			((Xamarin.Forms.Internals.IDataTemplate)openingHoursTemplate).LoadTemplate = openingHoursTemplateLoader.LoadDataTemplate;
			openingHoursList.ItemTemplate = openingHoursTemplate;
			openingHoursLayout.Children.Add(openingHoursList);
			storeDetail.Children.Add(openingHoursLayout);
			panelContent.Children.Add(storeDetail);
			panelLayout.Children.Add(panelContent);

			pancakeView.Content = panelLayout;
			((ICollection<View>)rootLayout.Children).Add(pancakeView);
			Content = rootLayout;
		}
	}
}
