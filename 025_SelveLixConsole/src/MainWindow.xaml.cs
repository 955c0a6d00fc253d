/*
 * Runs the main console window for a temperature monitor: it shows the latest reading, the state
 * of the monitoring service, the link status of the online account, and a chart of past readings,
 * and it edits the settings held by the App. Readings come through an IPCWrapper kept in _wrapper,
 * while service state and control go through a fresh ServiceWrapper on each call. Two
 * System.Timers timers fire on pool threads and marshal back to the dispatcher to repeat the
 * status and chart refreshes. Slow work such as sending a test email, saving and restarting, or
 * flipping the service runs on a worker thread while a ModalWindow blocks the UI. The worker later
 * rewrites or closes that dialog through the dispatcher.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Charting;
using SelveLix.Common;
using SelveLix.Console.Utility;
using SelveLix.Console.Validation;
using SelveLix.Sensors.Temperature;

namespace SelveLix.Console
{
	public partial class MainWindow : Window
	{
		public delegate void UpdateUIDelegate();

		/// <summary>
		/// Each underlying value is passed unchanged as a day count to GetReadingsSince, for
		/// example OneMonth sends 31; the negative members are passed through as-is.
		/// </summary>
		private enum ChartRange
		{
			OneDay = 1,
			TenDays = 10,
			OneMonth = 31,
			OneYear = 365,
			ThreeYears = 1095,
			All = -1,
			Custom = -2
		}

		#region Fields
		/// <summary>
		/// This is the range last requested from RefreshTemperatureChart, and the chart timer and
		/// Range_GotFocus reuse it.
		/// </summary>
		private ChartRange _currentRange;
		private System.Timers.Timer _refreshStatusTimer;
		private System.Timers.Timer _refreshChartTimer;
		/// <summary>
		/// This holds the background of btn_1D captured before any range button is highlighted;
		/// HandleChartRangeChange restores inactive buttons to it.
		/// </summary>
		private Brush _defBrush;
		private IPCWrapper _wrapper;
		/// <summary>
		/// This is a reentrancy flag for RefreshTemperatureChart: a call that arrives while another
		/// is in progress returns at once.
		/// </summary>
		private bool _isRefreshClick;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the MainWindow class.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			// The brush must be read before btn_1D_Click on the next lines paints btn_1D red,
			// otherwise red would become the "default" for every inactive button.
			_defBrush = btn_1D.Background;
			this.bar_Title.MouseLeftButtonDown += new MouseButtonEventHandler(bar_TitleMouseLeftButtonDown);
			_wrapper = new IPCWrapper();
			// The chart mappings and the IPCWrapper above must exist before the first chart
			// refresh, which reads _wrapper and feeds the chart's ItemsSource.
			InitializeTemperatureChart();
			
			//now that the chart is initialized, refresh it
			this.btn_1D_Click(this, new RoutedEventArgs());
			RefreshStatusUI();
			LoadSettings();

			SettingsManager settings = (Application.Current as App).Settings;
			bool onlineenabled = settings.Online.EnableOnline;
			// With online enabled the status interval is (300) * 1000 = 300000 ms, five minutes;
			// otherwise it is 5 * 1000 = 5000 ms.
			uint interval = (uint)((onlineenabled ? 300 : 5) * 1000);

			if (interval > 0)
			{
				_refreshStatusTimer = new System.Timers.Timer();
				_refreshStatusTimer.Interval = interval;
				_refreshStatusTimer.Elapsed += new ElapsedEventHandler(RefreshStatusTimer_Elapsed);
				_refreshStatusTimer.Start();

				_refreshChartTimer = new System.Timers.Timer();
				// The chart refreshes every 300000 ms when online is enabled and every 60000 ms
				// otherwise.
				_refreshChartTimer.Interval = (onlineenabled ? 300 : 60) * 1000;
				_refreshChartTimer.Elapsed += new ElapsedEventHandler(RefreshChartTimer_Elapsed);
				_refreshChartTimer.Start();
			}
		}
		#endregion

		#region Event Handlers
		private void bar_TitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The title bar acts as the window's drag handle, which lets the window be moved by
			// dragging it.
			this.DragMove();
		}

		private void btn_TestServer_Click(object sender, RoutedEventArgs e)
		{
			// Field values are read here on the UI thread because the worker thread cannot touch
			// WPF controls. Text that does not parse shows an error before any send is
			// attempted.
			double low, high;
			int port;
			if (!double.TryParse(this.txt_LocalLowAlarm.Text, out low) || !double.TryParse(this.txt_LocalHighAlarm.Text, out high) || !int.TryParse(this.txt_LocalSMTPPort.Text, out port))
			{
				DisplayApplicationModal("Error", "Check your alarm and SMTP port settings.", string.Empty, true, true);
				return;
			}
			// These values are copied into locals so the worker lambda below never reads a WPF
			// control off the UI thread.
			bool isSecure = this.check_EnableSSL.IsChecked.Value;
			string emailfrom = this.txt_LocalEmailFrom.Text;
			string emailto = this.txt_LocalEmailTo.Text;
			string smtp = this.txt_LocalSMTPServer.Text;
			string username = this.txt_LocalSMTPUsername.Text;
			string password = this.txt_LocalSMTPPassword.Password;
			string emailmessage = this.txt_LocalEmailMessage.Text;
			string emailsubject = this.txt_LocalEmailSubject.Text;

			// The ModalWindow arrives as the thread parameter. The worker owns the send, and its
			// finally always reaches back through the dispatcher to turn the waiting dialog into a
			// result dialog with a close button.
			Thread t = new Thread(delegate(object dialog)
			{
				string title = "Message sent...";
				string content = "Test email was sent successfully.";
				bool errorMode = false;
				string errorText = string.Empty;

				try
				{
					bool wasGenuineData;
					float temperature;
					try
					{
						// When the IPC link is down, the string "70" is parsed instead of a real
						// reading, and if fetching or parsing throws, the catch also falls back to
						// 70, so SendTest always gets a temperature.
						TemperatureStatus status = (_wrapper.IsInitialized ? _wrapper.GetMostRecent() : new TemperatureStatus { Temperature = "70" });
						temperature = float.Parse(status.Temperature);
						wasGenuineData = _wrapper.IsInitialized;
					}
					catch
					{
						temperature = 70;
						wasGenuineData = false;
					}

					if (!wasGenuineData)
					{
						// The note is appended to the local message only when the value used is
						// not a live reading.
						emailmessage += "\r\n\r\nNOTE: This email contains placeholder temperature data.";
					}

					TestEmailNotifier notifier = new TestEmailNotifier
					{
						From = emailfrom,
						AlertTo = emailto,
						SMTP = smtp,
						Port = port,
						SMTPUsername = username,
						SMTPPassword =  password,
						IsSecure = isSecure
					};

					notifier.SendTest(emailmessage, emailsubject, temperature, low, high);
				}
				catch (nsoftware.GardeLia.GardeLiaFilemailersException ex)
				{
					title = "Message failed...";
					content = "Check your email settings to ensure proper setup.  View the error.log file for more details";
					errorMode = true;
					errorText = ex.ToString();
				}
				catch (Exception ex)
				{
					title = "Message failed...";
					content = "View the error.log file for more details.";
					errorMode = true;
					errorText = ex.ToString();
				}
				finally
				{
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
						new ThreadStart(() =>
						{
							ModalWindow win = (ModalWindow)dialog;
							win.ShowCloseButton = true;
							win.ModalTitle = title;
							win.ModalContent = content;
							win.ErrorMode = errorMode;
							win.ErrorLog = errorText;
							win.RefreshDisplay();
						}));
				}
			}
			);

			ModalWindow window = new ModalWindow
			{
				ShowCloseButton = false,
				ModalTitle = "Sending test message...",
				ModalContent = "Please wait while your test email is being sent."
			};

			// The thread starts before ShowDialog, and ShowDialog blocks this handler until the
			// user closes the dialog the worker has updated.
			t.Start(window);

			LayoutRoot.IsEnabled = false;
			window.ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void btn_SWS_Click(object sender, RoutedEventArgs e)
		{
			// A PasswordBox has no binding; its text joins Email.SmtpPassword here, on the UI thread.
			(Application.Current as App).Settings.Email.SmtpPassword = txt_LocalSMTPPassword.Password;
			Thread t = new Thread(
				new ParameterizedThreadStart(
					delegate(object dialog)
					{
						try
						{
							// SaveSettings clears the API key first when online is disabled, then
							// persists the settings. Only after a successful save is the service
							// restarted.
							SaveSettings();

							ServiceWrapper wrapper = new ServiceWrapper();
							wrapper.Restart();

							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
								new ThreadStart(() =>
								{
									// On success the dialog closes itself with no close button
									// ever shown; on failure it stays open and displays the
									// exception.
									LayoutRoot.IsEnabled = true;
									(dialog as ModalWindow).Close();
								}));
						}
						catch (Exception ex)
						{
							ExceptionHandler.Write(ex.ToString());
							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
							new ThreadStart(() =>
								{
									ModalWindow win = (ModalWindow)dialog;
									win.ShowCloseButton = true;
									win.ErrorMode = true;
									win.ErrorLog = ex.ToString();
									win.ModalTitle = "Error";
									win.ModalContent = "View the error.log file for more details.";
									win.RefreshDisplay();
								}));
						}
					}
				)
			);

			ModalWindow window = new ModalWindow
			{
				ShowCloseButton = false,
				ModalTitle = "Saving changes...",
				ModalContent = "Please wait while your settings are being saved and the service is restarted."
			};

			t.Start(window);

			LayoutRoot.IsEnabled = false;
			window.ShowDialog();
			LayoutRoot.IsEnabled = true;

			// This runs after the dialog closes, so the service tags reflect the state after the
			// restart attempt.
			RefreshServiceStatus();
		}

		private void btn_SWS_Service_Click(object sender, RoutedEventArgs e)
		{
			FlipServiceStatus();
		}

		/// <summary>
		/// This shows a blocking modal with the given text and optional error log, disabling the
		/// layout root until it closes.
		/// </summary>
		private void DisplayApplicationModal(string title, string content, string logText, bool showCloseButton, bool isErrorMode)
		{
			ModalWindow modal = new ModalWindow
			{
				ShowCloseButton = showCloseButton,
				ModalTitle = title,
				ModalContent = content,
				ErrorMode = isErrorMode,
				ErrorLog = logText
			};

			LayoutRoot.IsEnabled = false;
			modal.ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void btn_CreateAccount_Click(object sender, RoutedEventArgs e)
		{
			string url = "https://www.sensorvendor.example/Wireless-Temperature-Store/apiv1/SensorCloudAccountCreate.aspx";

			// UploadValues sends these fields as a form-encoded POST.
			var nvc = new NameValueCollection
			{
				{ "email", textbox_email_create.Text },
				{ "password", passwordbox_password1_create.Password },
				{ "password2", passwordbox_password2_create.Password }
			};

			using (var client = new WebClient())
			{
				byte[] responseBytes;
				try
				{
					responseBytes = client.UploadValues(url, nvc);
				}
				catch (WebException ex)
				{
					ExceptionHandler.Write(ex.ToString());
					DisplayApplicationModal("Error", "Device could not be associated with Sensor Cloud.  See error.log for more details", ex.ToString(), true, true);
					return;
				}
				// The reply is decoded as ASCII and searched case-insensitively for a numeric
				// <response> element. For example, "<Response>100</Response>" yields the code
				// "100".
				var responseString = System.Text.Encoding.ASCII.GetString(responseBytes);
				Match match = Regex.Match(responseString, @"<response>([0-9]+)</response>", RegexOptions.IgnoreCase);

				if (match.Success)
				{
					String returnCode = match.Groups[1].Value;
					// Only code "100" leads on to associating the device; after that succeeds, the
					// same save-and-restart path as the save button persists the new API key.
					if (returnCode == "100")
					{
						if (AssociateDeviceToAccount(this.textbox_email_create.Text, this.passwordbox_password1_create.Password))
						{
							this.btn_SWS_Click(sender, null);
						}
					}
					else
					{
						DisplayApplicationModal("Error", String.Format("Device could not be associated with Sensor Cloud.  Return code: {0}", returnCode), responseString, true, true);
					}
				}
				else
				{
					// A reply without the element shows the raw response text in the error log
					// pane.
					DisplayApplicationModal("Error", "Device could not be associated with Sensor Cloud.  See error.log for more details", responseString, true, true);
				}
			}
		}

		private void btn_LoginAccount_Click(object sender, RoutedEventArgs e)
		{
			// A successful association stores the API key only in memory; the save-and-restart
			// call is what persists it.
			if (this.AssociateDeviceToAccount(this.textbox_email_account.Text, this.passwordbox_password_account.Password))
			{
				this.btn_SWS_Click(sender, null);
			}
		}

		private void mi_ContactSupport_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("www.sensorvendor.example/usb/support/");
		}

		private void mi_OnlineDocumentation_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("www.sensorvendor.example/usb/documentation/");
		}

		private void btn_Suggest_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("www.sensorvendor.example/usb/featurerequest/");
		}

		private void btn_1D_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.OneDay, this.btn_1D, new[] { this.btn_10D, this.btn_1M, this.btn_1Y, this.btn_3Y, this.btn_MAX });
		}

		private void btn_10D_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.TenDays, this.btn_10D, new[] { this.btn_1D, this.btn_1M, this.btn_1Y, this.btn_3Y, this.btn_MAX });
		}

		private void btn_1M_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.OneMonth, this.btn_1M, new[] { this.btn_1D, this.btn_10D, this.btn_1Y, this.btn_3Y, this.btn_MAX });
		}

		private void btn_1Y_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.OneYear, this.btn_1Y, new[] { this.btn_1D, this.btn_10D, this.btn_1M, this.btn_3Y, this.btn_MAX });
		}

		private void btn_3Y_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.ThreeYears, this.btn_3Y, new[] { this.btn_1D, this.btn_10D, this.btn_1M, this.btn_1Y, this.btn_MAX });
		}

		private void btn_MAX_Click(object sender, RoutedEventArgs e)
		{
			HandleChartRangeChange(ChartRange.All, this.btn_MAX, new[] { this.btn_1D, this.btn_10D, this.btn_1M, this.btn_1Y, this.btn_3Y });
		}

		private void RefreshStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed fires on a thread-pool thread, so the refresh is queued to the dispatcher
			// instead of touching controls directly.
			this.Dispatcher.BeginInvoke(new UpdateUIDelegate(RefreshStatusUI));
		}

		private void RefreshChartTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			this.Dispatcher.BeginInvoke(new UpdateUIDelegate(RefreshChartUI));
		}

		private void numericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Setting Handled to true stops the typed text from reaching the box, so input is
			// blocked exactly when IsValidPositiveWhole returns true for it.
			e.Handled = DigitChecker.IsValidPositiveWhole(e.Text);
		}

		private void temperatureTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// As with the numeric box, the typed text is dropped whenever IsValidReal returns
			// true.
			e.Handled = DigitChecker.IsValidReal(e.Text);
		}

		private void btn_Minimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void radio_LocalF_Checked(object sender, RoutedEventArgs e)
		{
			textBlock_LocalDegree1.Text = textBlock_LocalDegree2.Text = "°F";
			// Both alarm validators switch units together with the degree labels, so range checks
			// match the unit shown.
			validator_HighAlarm.Units = "F";
			validator_LowAlarm.Units = "F";
		}

		private void radio_LocalC_Checked(object sender, RoutedEventArgs e)
		{
			textBlock_LocalDegree1.Text = textBlock_LocalDegree2.Text = "°C";
			validator_HighAlarm.Units = "C";
			validator_LowAlarm.Units = "C";
		}

		private void About_Click(object sender, RoutedEventArgs e)
		{
			LayoutRoot.IsEnabled = false;
			new AboutWindow().ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void Hyperlink_SwitchToDesktop_Click(object sender, RoutedEventArgs e)
		{
			this.cloudSettings.Visibility = System.Windows.Visibility.Hidden;
			this.desktopSettings.Visibility = System.Windows.Visibility.Visible;
		}

		private void Hyperlink_SwitchToCloud_Click(object sender, RoutedEventArgs e)
		{
			this.desktopSettings.Visibility = System.Windows.Visibility.Hidden;
			this.cloudSettings.Visibility = System.Windows.Visibility.Visible;
		}

		private void Hyperlink_Logging_Click(object sender, RoutedEventArgs e)
		{
			LayoutRoot.IsEnabled = false;
			new LoggingWindow().ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void Hyperlink_PCShutdown_Click(object sender, RoutedEventArgs e)
		{
			LayoutRoot.IsEnabled = false;
			new ShutdownWindow().ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void Hyperlink_SNMP_Click(object sender, RoutedEventArgs e)
		{
			LayoutRoot.IsEnabled = false;
			new SnmpWindow().ShowDialog();
			LayoutRoot.IsEnabled = true;
		}

		private void Hyperlink_Scripting_Click(object sender, RoutedEventArgs e)
		{
			// The scripting window opens only when PowerShell is detected; otherwise a message
			// asks the user to install it and restart.
			if (PowerShell.IsInstalled())
			{
				LayoutRoot.IsEnabled = false;
				new ScriptWindow().ShowDialog();
				LayoutRoot.IsEnabled = true;
			}
			else
			{
				MessageBox.Show("Windows PowerShell must be installed to use this feature.  Please install and restart this application.");
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This returns true only when a device ID was found and RetrieveAPIKey returned without
		/// throwing. Any exception is logged and shown, and the method returns false.
		/// </summary>
		private bool AssociateDeviceToAccount(string email, string password)
		{
			bool success = false;

			try
			{
				SettingsManager settings = (Application.Current as App).Settings;

				// The unique ID is looked up from the serial port stored in the monitor settings.
				// A null result means no usable device, and the key is left unchanged.
				ulong? uuid = Devices.GetUniqueID(settings.Monitor.Serial);

				if (uuid.HasValue)
				{
					string APIKey = Registration.RetrieveAPIKey(email, password, uuid.Value);

					settings.Online.APIKey = APIKey;

					success = true;
				}
				else
				{
					MessageBox.Show("A valid device cannot be found.");
				}

				// This call sits inside the try, so the online indicator is refreshed whether or
				// not a key was obtained.
				this.RefreshOnlineStatus();
			}
			catch (Exception ex)
			{
				ExceptionHandler.Write(ex.ToString());
				DisplayApplicationModal("Error", "Device could not be associated with Sensor Cloud.  View the error.log file for more details.", ex.ToString(), true, true);
			}

			return success;
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
		#endregion

		#region Device Rescan

		private void Hyperlink_RescanNow_Click(object sender, RoutedEventArgs e)
		{
			// The ports are keyed by port name; the count picks one of three paths: adopt the
			// single port, let the user choose among several, or offer support when there are
			// none.
			var ports = Devices.GetAvailablePorts();
			var wrapper = new ServiceWrapper();

			if (ports.Count == 1)
			{
				// With exactly one entry, the first key from the enumerator is that port.
				var enumerator = ports.Keys.GetEnumerator();
				enumerator.MoveNext();
				var port = enumerator.Current;
				SettingsManager settings = (Application.Current as App).Settings;

				// Settings change only when the port differs from the stored serial, and a restart
				// is offered only if the service reports it is running.
				if (settings.Monitor.Serial.CompareTo(port) != 0)
				{
					settings.Monitor.Serial = port;
					var isrunning = wrapper.IsRunning;

					if (isrunning.GetValueOrDefault() && isrunning.HasValue)
					{
						this.PromptForRestartAfterRescan();
					}
				}
			}
			else if (ports.Count > 1)
			{
				string port = string.Empty;
				this.IsEnabled = false;
				// The dialog writes the chosen port back through the ref argument; a null result
				// skips any change.
				new DeviceListWindow(ports).ShowDialog(ref port);
				this.IsEnabled = true;
				if (port != null)
				{
					SettingsManager settings = (Application.Current as App).Settings;

					if (settings.Monitor.Serial.CompareTo(port) != 0)
					{
						settings.Monitor.Serial = port;

						// Only prompt if the service is already running
						var isrunning = wrapper.IsRunning;

						if (isrunning.GetValueOrDefault() && isrunning.HasValue)
						{
							this.PromptForRestartAfterRescan();
						}
					}
				}
			}
			else
			{
				// Send them to the support page
				if (MessageBox.Show("The USB device cannot be found.  Would you like to visit our support page?", "Device Not Found", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					Process.Start("www.sensorvendor.example/usb/support");
				}
			}
		}

		private void PromptForRestartAfterRescan()
		{
			if (MessageBox.Show("In order to use a new device, you must save your changes.  Would you like to save them now?",
				"New Device Found", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				// Accepting reuses the save button's path, which persists the new serial and
				// restarts the service.
				this.btn_SWS_Click(this, new RoutedEventArgs());
			}
		}

		#endregion

		#region Temperature Chart

		private void Range_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.temperatureChart.InvalidateVisual();
		}

		private void Range_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focusing a range box redraws the chart for the range already selected rather than a
			// new one.
			RefreshTemperatureChart(this._currentRange);
		}

		#endregion

		private void txt_LocalEmailFrequency_TextChanged(object sender, TextChangedEventArgs e)
		{
			SettingsManager settings = (Application.Current as App).Settings;
			MonitorConfiguration config = settings.Monitor;
			// The option is enabled only for text that parses as an integer other than 0. For
			// example, "15" gives true, while "0", "" and "abc" all give false.
			config.EnableContinuousAlerts = IsIntegerConfigurationOptionEnabled((sender as TextBox).Text, 0);
		}

		private void txt_LocalStatusFrequency_TextChanged(object sender, TextChangedEventArgs e)
		{
			SettingsManager settings = (Application.Current as App).Settings;
			EmailConfiguration config = settings.Email;
			config.EnableStatusEmail = IsIntegerConfigurationOptionEnabled((sender as TextBox).Text, 0);
		}

		/// <summary>
		/// This returns false for text that does not parse, and for a value equal to
		/// disabledOption.
		/// </summary>
		private bool IsIntegerConfigurationOptionEnabled(string content, int disabledOption)
		{
			int val = 0;
			bool isInt = int.TryParse(content, out val);

			return isInt && (val != disabledOption);
		}

		private void FlipServiceStatus()
		{
			var wrapper = new ServiceWrapper();

			Thread t = new Thread(
				new ParameterizedThreadStart(
					delegate(object dialog)
					{
						try
						{
							// Flip runs on the worker thread, and its success or failure is
							// reported to the dialog in the same way as in btn_SWS_Click.
							wrapper.Flip();

							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
								new ThreadStart(() =>
								{
									LayoutRoot.IsEnabled = true;
									(dialog as ModalWindow).Close();
								}));
						}
						catch (Exception ex)
						{
							ExceptionHandler.Write(ex.ToString());
							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
							new ThreadStart(() =>
								{
									ModalWindow win = (ModalWindow)dialog;
									win.ShowCloseButton = true;
									win.ErrorMode = true;
									win.ErrorLog = ex.ToString();
									win.ModalTitle = "Error";
									win.ModalContent = "View the error.log file for more details.";
									win.RefreshDisplay();
								}));
						}
					}
				)
			);

			// IsRunning is read before the thread starts, so the dialog text describes the action
			// from the current state; a null state, meaning no service found, reads as "Starting".
			var isrunning = wrapper.IsRunning;

			string title = (isrunning.HasValue && isrunning.Value ? "Stopping service..." : "Starting service...");
			string content = (isrunning.HasValue && isrunning.Value ? "Please wait while the Temperature@lert monitoring service is being stopped." : "Please wait while the Temperature@lert monitoring service is being started.");

			ModalWindow window = new ModalWindow
			{
				ShowCloseButton = false,
				ModalTitle = title,
				ModalContent = content
			};

			t.Start(window);

			LayoutRoot.IsEnabled = false;
			window.ShowDialog();
			LayoutRoot.IsEnabled = true;

			RefreshServiceStatus();
		}

		/// <summary>
		/// The service state is refreshed first, because it may recreate _wrapper before the latest
		/// temperature is read through it.
		/// </summary>
		private void RefreshStatusUI()
		{
			RefreshServiceStatus();
			RefreshLatestTemperature();
			RefreshOnlineStatus();
		}

		private void RefreshChartUI()
		{
			RefreshTemperatureChart(_currentRange);
		}

		private void InitializeTemperatureChart()
		{
			SeriesMapping map = new SeriesMapping();
			map.SeriesDefinition = new LineSeriesDefinition();
			map.SeriesDefinition.ShowItemLabels = false;
			map.SeriesDefinition.ShowItemToolTips = true;
			// The tooltips show the Y value with a degree sign at the X value; the item mappings
			// below bind data points to properties named X and Y.
			map.SeriesDefinition.ItemToolTipFormat = "#Y° @ #X{G}";

			map.ItemMappings.Add(new ItemMapping() { DataPointMember = DataPointMember.XValue, FieldName = "X" });
			map.ItemMappings.Add(new ItemMapping() { DataPointMember = DataPointMember.YValue, FieldName = "Y" });

			this.temperatureChart.SeriesMappings.Add(map);
			this.temperatureChart.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
			// The X axis is treated as dates, with a two-line date and time label rotated 270
			// degrees to fit under the chart.
			this.temperatureChart.DefaultView.ChartArea.AxisX.DefaultLabelFormat = "MM/dd/yyyy\nhh:mmt";
			this.temperatureChart.DefaultView.ChartArea.AxisX.IsDateTime = true;
			this.temperatureChart.DefaultView.ChartArea.AxisX.LabelRotationAngle = 270;
			this.temperatureChart.DefaultView.ChartArea.AxisX.AutoRange = true;
		}

		private void HandleChartRangeChange(ChartRange range, Button active, params Button[] inactive)
		{
			// The active button is painted red, and each listed inactive button goes back to the
			// captured default brush before the chart reloads.
			active.Background = new SolidColorBrush(Colors.Red);

			foreach (Button btn in inactive)
			{
				btn.Background = this._defBrush;
			}

			RefreshTemperatureChart(range);
		}

		private void RefreshOnlineStatus()
		{
			SettingsManager settings = (Application.Current as App).Settings;
			bool isLinked = !string.IsNullOrEmpty(settings.Online.APIKey);
			bool isYesLink = settings.Online.EnableOnline;

			// When online is disabled, neither canvas is touched and both keep their current
			// visibility.
			if (isYesLink)
			{
				if (isLinked)
				{
					this.canvas_NotConnected.Visibility = Visibility.Hidden;
					this.canvas_Connected.Visibility = Visibility.Visible;
				}
				else
				{
					this.canvas_Connected.Visibility = Visibility.Hidden;
					this.canvas_NotConnected.Visibility = Visibility.Visible;
				}
			}
		}

		private void RefreshServiceStatus()
		{
			var wrapper = new ServiceWrapper();
			SettingsManager settings = (Application.Current as App).Settings;
			var isrunning = wrapper.IsRunning;

			// A null IsRunning means the service was not found. In that case only the save button
			// and the connection text are tagged, and btn_SWS_Service keeps its previous
			// visibility.
			if (isrunning.HasValue)
			{
				this.btn_SWS_Service.Visibility = Visibility.Visible;

				if (wrapper.IsRunning.Value)
				{
					this.btn_SWS.Tag = "DirtyOn";
					this.btn_SWS_Service.Tag = "On";
					// The connection text reads "NA" whenever online is disabled, whatever the
					// service state.
					this.textblock_ConnectedStatus.Tag = (settings.Online.EnableOnline ? "On" : "NA");

					// Refresh the IPCWrapper if we need to
					if (!_wrapper.IsInitialized)
					{
						// A new IPCWrapper is created when the old one never initialized, so a
						// service started after the window opened is picked up on a later refresh.
						_wrapper = new IPCWrapper();
					}
				}
				else
				{
					this.btn_SWS.Tag = "DirtyOff";
					this.btn_SWS_Service.Tag = "Off";
					this.textblock_ConnectedStatus.Tag = (settings.Online.EnableOnline ? "Off" : "NA");
				}
			}
			else
			{
				this.btn_SWS.Tag = "NotFound";
				this.textblock_ConnectedStatus.Tag = (settings.Online.EnableOnline ? "NotFound" : "NA");
			}
		}

		private void RefreshLatestTemperature()
		{
			try
			{
				var wrapper = new ServiceWrapper();
				TemperatureStatus status = _wrapper.GetMostRecent();
				bool running = wrapper.IsRunning.GetValueOrDefault() && wrapper.IsRunning.HasValue;
				// The reading and its state are shown only when the service reports running and a
				// status came back; otherwise both the text and the tags are cleared.
				if ((running == true) && status != null)
				{
					this.textBlock_Temperature.Text = status.Temperature;
					this.textBlock_Temperature.Tag = this.image_AlarmStatus.Tag = status.State;
				}
				else
				{
					this.textBlock_Temperature.Text = string.Empty;
					this.textBlock_Temperature.Tag = this.image_AlarmStatus.Tag = string.Empty;
				}
			}
			catch
			{
				// Don't do anything
			}
		}

		private void RefreshTemperatureChart(ChartRange range)
		{
			if (_isRefreshClick)
			{
				return;
			}

			_isRefreshClick = true;

			try
			{
				// The range is stored before the fetch, so timer refreshes keep using it even if
				// this fetch fails.
				_currentRange = range;
				int rangeInDays = (int)range;
				var metrics = _wrapper.GetReadingsSince(rangeInDays);

				// A null result leaves the chart's existing data in place.
				if (metrics != null)
				{
					var data = ChartAdapter.Adapt(metrics);
					this.temperatureChart.ItemsSource = data;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.Write(ex.ToString());
			}
			finally
			{
				// The flag is cleared in finally, so a failed fetch cannot block every later
				// refresh.
				_isRefreshClick = false;
			}
		}

		#region Settings

		private void CleanUpSettings()
		{
			SettingsManager settings = (Application.Current as App).Settings;

			if (!settings.Online.EnableOnline)
			{
				// With online disabled, the stored API key is cleared so that it is not saved.
				settings.Online.APIKey = string.Empty;
			}
		}

		private void LoadSettings()
		{
			SettingsManager settings = (Application.Current as App).Settings;
			// The settings panel binds to the shared SettingsManager. The PasswordBox has no
			// binding, so it is filled by hand.
			settingContent.DataContext = settings;
			txt_LocalSMTPPassword.Password = settings.Email.SmtpPassword;
			// The error log follows the configured log directory from the moment settings are
			// loaded.
			ExceptionHandler.LogDirectory = settings.Logging.LogDirectory;
		}

		private void SaveSettings()
		{
			CleanUpSettings();
			SettingsManager settings = (Application.Current as App).Settings;
			// Save runs after the cleanup step above. The log directory is reapplied afterwards,
			// so later ExceptionHandler writes use the saved location.
			settings.Save();
			ExceptionHandler.LogDirectory = settings.Logging.LogDirectory;
		}
		#endregion
	}
}
