/*
 * Builds, in code, a card for passwordless workstation logon and sets the colors of its status
 * badge from a bound ViewStatus value. LoadDataTemplate puts together a frame that holds a header
 * with a round icon and a title, a description line, and a status row with a badge and a chevron.
 * It uses three helpers. StaticResource resolves a resource key from the page first, then from the
 * application. ThemeBinding turns a light and dark resource pair into a binding that follows the
 * app theme. StatusTrigger creates one data trigger for each status. Every resource lookup happens
 * while the card is built, so each key must already exist by then.
 */
#pragma warning disable

namespace Secure.Auth.Suite.Mobile.Views
{
	using System;
	using Microsoft.Maui;
	using Microsoft.Maui.Controls;
	using Microsoft.Maui.Controls.Shapes;
	using Microsoft.Maui.Controls.Xaml;
	using Microsoft.Maui.Controls.Xaml.Internals;
	using Microsoft.Maui.Graphics;
	using Secure.Auth.Suite.Common.Models.Data;
	using Secure.Auth.Suite.Mobile.Resx;

	public partial class AccountHome : ContentPage
	{
		/// <summary>
		/// Each call builds a new set of controls and returns it as object; nothing is cached. The
		/// bindings resolve against whatever binding context the returned tree inherits.
		/// </summary>
		private object LoadDataTemplate()
		{
			var frame1 = new Frame
			{
				CornerRadius = 4f,
				HeightRequest = 126d,
				HasShadow = false,
				Padding = new Thickness(5),
				Margin = new Thickness(0, 10, 0, 0),
				IsEnabled = false,
			};
			// The background follows the app theme, switching between the BoxBG_Light and
			// BoxBG_Dark resource values.
			frame1.SetBinding(VisualElement.BackgroundColorProperty, ThemeBinding(VisualElement.BackgroundColorProperty, "BoxBG_Light", "BoxBG_Dark"));

			var grdRoot = new Grid
			{
				Margin = new Thickness(10),
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			// The header and description rows size to their content. The third row is star-sized
			// and gets the remaining height of the 126-unit card for the status row.
			grdRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grdRoot.RowDefinitions.Add(new RowDefinition());

			var grdPWL = new Grid();
			grdPWL.SetValue(Grid.RowProperty, 0);
			// A fixed 30-unit column holds the icon, so the title starts at the same offset
			// whatever its length.
			grdPWL.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
			grdPWL.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var grdPWLIcon = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			grdPWLIcon.SetValue(Grid.ColumnProperty, 0);

			var button1 = new Button();
			button1.SetValue(Grid.ColumnProperty, 0);
			button1.SetValue(VisualElement.BackgroundColorProperty, StaticResource("DisableGray"));
			button1.HeightRequest = 30d;
			button1.WidthRequest = 30d;
			// A corner radius of half the 30-unit size turns the button into a circle behind the
			// icon.
			button1.CornerRadius = 15;
			grdPWLIcon.Children.Add(button1);

			// The path is added after the button, so it draws on top of it, centered by the icon
			// grid's alignment.
			var path1 = new Path();
			path1.SetValue(Path.DataProperty, StaticResource("IcPWL"));
			path1.Fill = Brush.White;
			path1.HeightRequest = 15d;
			path1.WidthRequest = 15d;
			grdPWLIcon.Children.Add(path1);
			grdPWL.Children.Add(grdPWLIcon);

			var label1 = new Label
			{
				Text = "Passwordless Workstation Logon",
				VerticalOptions = LayoutOptions.Center,
				FontSize = 18d,
				FontAttributes = FontAttributes.Bold,
			};
			label1.SetValue(Grid.ColumnProperty, 1);
			label1.SetValue(Label.TextColorProperty, StaticResource("DisableGray"));
			grdPWL.Children.Add(label1);
			grdRoot.Children.Add(grdPWL);

			var label2 = new Label
			{
				Text = AppResources.AccountPWLDescription,
				FontSize = 14d,
			};
			label2.SetValue(Grid.RowProperty, 1);
			label2.SetValue(Label.TextColorProperty, StaticResource("DisableGray"));
			grdRoot.Children.Add(label2);

			var grdPWLStatus = new Grid { VerticalOptions = LayoutOptions.Center };
			grdPWLStatus.SetValue(Grid.RowProperty, 2);
			// The badge column sizes to its text. The star column in the middle pushes the chevron
			// to the right edge, and the last column gives the chevron 20 units.
			grdPWLStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grdPWLStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grdPWLStatus.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

			var frmPWLStatus = new Frame
			{
				CornerRadius = 4f,
				HeightRequest = 18d,
				HasShadow = false,
				Padding = new Thickness(0),
			};
			// One trigger sets the badge background for each listed status. INACTIVE and BLOCKED
			// share a color, as do EXPIRED and REJECTED, and PENDING and EXPIRING. This style has
			// no base setter, so a status with no trigger keeps the frame's default background.
			var frameStyle = new Style(typeof(Frame));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.UNAVAILABLE, VisualElement.BackgroundColorProperty, ThemeBinding(VisualElement.BackgroundColorProperty, "UnavailableBGColorLight", "UnavailableBGColorDark")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.INACTIVE, VisualElement.BackgroundColorProperty, StaticResource("InactiveBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.PENDING, VisualElement.BackgroundColorProperty, StaticResource("PendingBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.APPROVED, VisualElement.BackgroundColorProperty, StaticResource("ApprovedBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.ACTIVE, VisualElement.BackgroundColorProperty, StaticResource("ActiveBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.EXPIRED, VisualElement.BackgroundColorProperty, StaticResource("ExpiredBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.BLOCKED, VisualElement.BackgroundColorProperty, StaticResource("InactiveBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.REJECTED, VisualElement.BackgroundColorProperty, StaticResource("ExpiredBGColor")));
			frameStyle.Triggers.Add(StatusTrigger(typeof(Frame), DeviceStatus.EXPIRING, VisualElement.BackgroundColorProperty, StaticResource("PendingBGColor")));
			frmPWLStatus.Style = frameStyle;

			var label3 = new Label { BackgroundColor = Colors.Transparent };
			// The text is the bound ViewStatus passed through the converter registered in
			// resources, so one property drives both the wording and the trigger colors.
			label3.SetBinding(Label.TextProperty, new Binding("ViewStatus", converter: (IValueConverter)StaticResource("enumToDespConverter")));
			label3.FontSize = 10d;
			label3.HeightRequest = 18d;
			label3.Padding = new Thickness(3, 2);
			label3.VerticalTextAlignment = TextAlignment.Center;
			label3.FontAttributes = FontAttributes.Bold;
			var labelStyle = new Style(typeof(Label));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.UNAVAILABLE, Label.TextColorProperty, ThemeBinding(Label.TextColorProperty, "UnavailableTextColorLight", "UnavailableTextColorDark")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.PENDING, Label.TextColorProperty, StaticResource("PendingTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.APPROVED, Label.TextColorProperty, StaticResource("ApprovedTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.ACTIVE, Label.TextColorProperty, StaticResource("ActiveTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.EXPIRED, Label.TextColorProperty, StaticResource("ExpiredTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.BLOCKED, Label.TextColorProperty, StaticResource("BlockedTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.REJECTED, Label.TextColorProperty, StaticResource("ExpiredTextColor")));
			labelStyle.Triggers.Add(StatusTrigger(typeof(Label), DeviceStatus.EXPIRING, Label.TextColorProperty, StaticResource("PendingTextColor")));
			// The base text color applies whenever no trigger matches. INACTIVE has no trigger of
			// its own, so it takes this color. While a trigger matches, its value overrides this
			// one.
			labelStyle.Setters.Add(new Setter
			{
				Property = Label.TextColorProperty,
				Value = StaticResource("InactiveTextColor"),
			});
			label3.Style = labelStyle;
			frmPWLStatus.Content = label3;
			grdPWLStatus.Children.Add(frmPWLStatus);

			var path2 = new Path();
			path2.SetValue(Grid.ColumnProperty, 2);
			path2.SetValue(Path.DataProperty, StaticResource("IcNext"));
			path2.SetValue(Shape.FillProperty, StaticResource("IconNextColor"));
			path2.VerticalOptions = LayoutOptions.Center;
			path2.HorizontalOptions = LayoutOptions.End;
			grdPWLStatus.Children.Add(path2);
			grdRoot.Children.Add(grdPWLStatus);

			frame1.Content = grdRoot;
			return frame1;
		}

		/// <summary>
		/// Page-level resources win over application ones. A key missing from both reaches the
		/// application dictionary's indexer, which throws instead of returning null.
		/// </summary>
		private object StaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private BindingBase ThemeBinding(BindableProperty property, string lightKey, string darkKey)
		{
			// The markup extension expects a provider that describes its target. This one names
			// this page as the target object and the given property, with an empty name scope.
			var serviceProvider = new XamlServiceProvider();
			serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { this }, property, new Microsoft.Maui.Controls.Internals.INameScope[0], false));
			// Both resource values are fetched here, once. Only the choice between them stays live
			// as the theme changes.
			var extension = new AppThemeBindingExtension
			{
				Light = StaticResource(lightKey),
				Dark = StaticResource(darkKey),
			};
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
		}

		private static DataTrigger StatusTrigger(Type targetType, DeviceStatus status, BindableProperty property, object value)
		{
			// The binding path is relative to the element's binding context. The setter applies
			// only while ViewStatus equals status; for example, a ViewStatus of ACTIVE fires just
			// the ACTIVE trigger.
			var trigger = new DataTrigger(targetType)
			{
				Binding = new Binding("ViewStatus"),
				Value = status,
			};
			// value can be a plain resource value or a theme binding produced by ThemeBinding.
			trigger.Setters.Add(new Setter { Property = property, Value = value });
			return trigger;
		}
	}
}

#pragma warning restore
