/*
 * Connects the speech recognition service to the canvas UI: it keeps an ordered list of voice
 * commands, registers their phrases with the speech client, and turns each recognized phrase
 * broadcast into an action on the canvas. Setting Activity creates the speech client and registers
 * this receiver; phrase insertions and deletions reach the recognizer only after that, though the
 * list itself is kept before then. Add and Remove rebuild the commands that belong to one root
 * control from its visible control tree, and Push and Pop swap the whole list for a fresh global
 * set and back again. Keyboard mode hands the go, move and okay phrases to the recognizer as key
 * codes instead of tagged phrases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

using Com.Vuzix.Sdk.Speechrecognitionservice;

using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Receives the voice command broadcasts for the current activity and owns both the speech
	/// client and the command list, so every change to the list must go through the enable and
	/// disable helpers to keep the recognizer in step with it.
	/// </summary>
	public class FNVoiceCommandReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Raised whenever the set of commands or the wake-up phrase changes, so that listeners
		/// such as a help popup can redraw.
		/// </summary>
		public event EventHandler CommandsChanged;
		/// <summary>
		/// Raised when a broadcast carries the "active" extra, after IsActive has been updated.
		/// </summary>
		public event EventHandler ActiveChanged;

		#region Private - Properties

		/// <summary>
		/// Seconds between repeated scroll steps while a scroll-up or scroll-down command is
		/// running.
		/// </summary>
		private const float ScrollInterval = 0.8f;

		private FNCanvas canvas;
		private Android.App.Activity activity;
		private PowerManager powerManager;
		private VuzixSpeechClient speechClient;
		/// <summary>
		/// True only between RegisterReceiver and UnregisterReceiver, so the receiver is never
		/// unregistered from an activity it was not registered with.
		/// </summary>
		private bool registered;
		private string wakeupCommand;
		/// <summary>
		/// True while AddKeyboardCommands is in effect; it makes EnableVoiceCommands skip the
		/// "okay" phrase, which is then delivered as an Enter key instead.
		/// </summary>
		private bool usingKeyboardCommands;

		/// <summary>
		/// Holds the OK command taken out of the list while keyboard mode is on, so
		/// RemoveKeyboardCommands can put it back next to its root's other commands.
		/// </summary>
		private FNVoiceCommand savedOkCommand;
		private FNVoiceCommandList commands = new FNVoiceCommandList();
		/// <summary>
		/// Command lists saved by Push, with the most recent last; Pop restores and removes the
		/// last entry.
		/// </summary>
		private List<FNVoiceCommandList> stack = new List<FNVoiceCommandList>();
		private FNVoiceCommandsPopup commandsPopup;

		/// <summary>
		/// Global commands have no root and no control; OnReceive recognizes them by reference and
		/// handles them itself.
		/// </summary>
		private FNVoiceCommand showTooltipsCommand = new FNVoiceCommand(FNRes.Str.ShowTooltips, null, null);
		private FNVoiceCommand hideTooltipsCommand = new FNVoiceCommand(FNRes.Str.HideTooltips, null, null);
		private FNVoiceCommand showCommandsCommand = new FNVoiceCommand(FNRes.Str.ShowHelp, null, null);
		private FNVoiceCommand hideCommandsCommand = new FNVoiceCommand(FNRes.Str.HideHelp, null, null);

		private FNVoiceCommand showKeyboardCommand = new FNVoiceCommand(FNRes.Str.ShowKeyboard, null, null);
		private FNVoiceCommand hideKeyboardCommand = new FNVoiceCommand(FNRes.Str.HideKeyboard, null, null);

		private FNVoiceCommand nextCommand = new FNVoiceCommand(FNRes.Str.Next, null, null);
		private FNVoiceCommand previousCommand = new FNVoiceCommand(FNRes.Str.Previous, null, null);
		private FNVoiceCommand scrollDownCommand = new FNVoiceCommand(FNRes.Str.ScrollDown, null, null);
		private FNVoiceCommand scrollUpCommand = new FNVoiceCommand(FNRes.Str.ScrollUp, null, null);
		private FNVoiceCommand stopCommand = new FNVoiceCommand(FNRes.Str.Stop, null, null);

		private FNVoiceCommand goDownCommand = new FNVoiceCommand(FNRes.Str.GoDown, null, null);
		private FNVoiceCommand goUpCommand = new FNVoiceCommand(FNRes.Str.GoUp, null, null);
		private FNVoiceCommand goLeftCommand = new FNVoiceCommand(FNRes.Str.GoLeft, null, null);
		private FNVoiceCommand goRightCommand = new FNVoiceCommand(FNRes.Str.GoRight, null, null);
		private FNVoiceCommand moveDownCommand = new FNVoiceCommand(FNRes.Str.MoveDown, null, null);
		private FNVoiceCommand moveUpCommand = new FNVoiceCommand(FNRes.Str.MoveUp, null, null);
		private FNVoiceCommand moveLeftCommand = new FNVoiceCommand(FNRes.Str.MoveLeft, null, null);
		private FNVoiceCommand moveRightCommand = new FNVoiceCommand(FNRes.Str.MoveRight, null, null);
		private FNVoiceCommand pageDownCommand = new FNVoiceCommand(FNRes.Str.PageDown, null, null);
		private FNVoiceCommand pageUpCommand = new FNVoiceCommand(FNRes.Str.PageUp, null, null);

		/// <summary>
		/// Phrases the recognizer already knows. A phrase on this list is deleted from the
		/// recognizer only when an app command uses the same text, so that the app's tagged phrase
		/// takes it over.
		/// </summary>
		private List<string> builtinCommands = new List<string>()
		{
			"command list",
			"confirm",
			"flashlight off",
			"flashlight on",
			"go back",
			"go forward",
			"go home",
			"go to sleep",
			"hello vuzix",
			"open",
			"open notifications",
			"pick this",
			"please enter evaluation mode",
			"please exit evaluation mode",
			"quit",
			"select this",
			"show menu",
			"speech commands",
			"speech settings",
			"torch off",
			"torch on",
			"view notifications",
			"voice off",
			"volume down",
			"volume up"
		};

		/// <summary>
		/// Phrases deleted from the recognizer every time an activity is attached, whether or not
		/// any app command uses them.
		/// </summary>
		private List<string> deleteCommands = new List<string>()
		{
			"cancel",
			"close",
			"exit",
			"go down",
			"go left",
			"go right",
			"go up",
			"move down",
			"move left",
			"move right",
			"move up",
			"next",
			"okay",
			"page down",
			"page up",
			"previous",
			"scroll down",
			"scroll left",
			"scroll right",
			"scroll up",
			"start recording",
			"stop",
			"take a picture"
		};

		/// <summary>
		/// Phrases that keyboard mode inserts as key-code phrases. "okay" is written literally
		/// because EnableVoiceCommands maps "ok" to "okay".
		/// </summary>
		private Dictionary<string, Keycode> okayAndGoKeyboardCommands = new Dictionary<string, Keycode>
		{
			{"okay", Keycode.Enter},
			{FNRes.Str.GoDown, Keycode.DpadDown},
			{FNRes.Str.GoUp, Keycode.DpadUp},
			{FNRes.Str.GoLeft, Keycode.DpadLeft},
			{FNRes.Str.GoRight, Keycode.DpadRight},
		};

		/// <summary>
		/// Kept apart from the go commands only by name; both dictionaries are inserted and deleted
		/// in the same way.
		/// </summary>
		private Dictionary<string, Keycode> moveKeyboardCommands = new Dictionary<string, Keycode>
		{
			{FNRes.Str.MoveDown, Keycode.DpadDown},
			{FNRes.Str.MoveUp, Keycode.DpadUp},
			{FNRes.Str.MoveLeft, Keycode.DpadLeft},
			{FNRes.Str.MoveRight, Keycode.DpadRight},
		};

		/// <summary>
		/// Spoken forms of 1 to 99. Index 0 holds one, so a tooltip number n reads numbers[n - 1].
		/// </summary>
		private List<string> numbers = new List<string>()
		{
			FNRes.Numbers.One, FNRes.Numbers.Two, FNRes.Numbers.Three, FNRes.Numbers.Four, FNRes.Numbers.Five, FNRes.Numbers.Six, FNRes.Numbers.Seven, FNRes.Numbers.Eight, FNRes.Numbers.Nine, FNRes.Numbers.Ten,
			FNRes.Numbers.Eleven, FNRes.Numbers.Twelve, FNRes.Numbers.Thirteen, FNRes.Numbers.Fourteen, FNRes.Numbers.Fifteen, FNRes.Numbers.Sixteen, FNRes.Numbers.Seventeen, FNRes.Numbers.Eighteen, FNRes.Numbers.Nineteen, FNRes.Numbers.Twenty,
			FNRes.Numbers.TwentyOne, FNRes.Numbers.TwentyTwo, FNRes.Numbers.TwentyThree, FNRes.Numbers.TwentyFour, FNRes.Numbers.TwentyFive, FNRes.Numbers.TwentySix, FNRes.Numbers.TwentySeven, FNRes.Numbers.TwentyEight, FNRes.Numbers.TwentyNine, FNRes.Numbers.Thirty,
			FNRes.Numbers.ThirtyOne, FNRes.Numbers.ThirtyTwo, FNRes.Numbers.ThirtyThree, FNRes.Numbers.ThirtyFour, FNRes.Numbers.ThirtyFive, FNRes.Numbers.ThirtySix, FNRes.Numbers.ThirtySeven, FNRes.Numbers.ThirtyEight, FNRes.Numbers.ThirtyNine, FNRes.Numbers.Fourty,
			FNRes.Numbers.FourtyOne, FNRes.Numbers.FourtyTwo, FNRes.Numbers.FourtyThree, FNRes.Numbers.FourtyFour, FNRes.Numbers.FourtyFive, FNRes.Numbers.FourtySix, FNRes.Numbers.FourtySeven, FNRes.Numbers.FourtyEight, FNRes.Numbers.FourtyNine, FNRes.Numbers.Fifty,
			FNRes.Numbers.FiftyOne, FNRes.Numbers.FiftyTwo, FNRes.Numbers.FiftyThree, FNRes.Numbers.FiftyFour, FNRes.Numbers.FiftyFive, FNRes.Numbers.FiftySix, FNRes.Numbers.FiftySeven, FNRes.Numbers.FiftyEight, FNRes.Numbers.FiftyNine, FNRes.Numbers.Sixty,
			FNRes.Numbers.SixtyOne, FNRes.Numbers.SixtyTwo, FNRes.Numbers.SixtyThree, FNRes.Numbers.SixtyFour, FNRes.Numbers.SixtyFive, FNRes.Numbers.SixtySix, FNRes.Numbers.SixtySeven, FNRes.Numbers.SixtyEight, FNRes.Numbers.SixtyNine, FNRes.Numbers.Seventy,
			FNRes.Numbers.SeventyOne, FNRes.Numbers.SeventyTwo, FNRes.Numbers.SeventyThree, FNRes.Numbers.SeventyFour, FNRes.Numbers.SeventyFive, FNRes.Numbers.SeventySix, FNRes.Numbers.SeventySeven, FNRes.Numbers.SeventyEight, FNRes.Numbers.SeventyNine, FNRes.Numbers.Eighty,
			FNRes.Numbers.EightyOne, FNRes.Numbers.EightyTwo, FNRes.Numbers.EightyThree, FNRes.Numbers.EightyFour, FNRes.Numbers.EightyFive, FNRes.Numbers.EightySix, FNRes.Numbers.EightySeven, FNRes.Numbers.EightyEight, FNRes.Numbers.EightyNine, FNRes.Numbers.Ninety,
			FNRes.Numbers.NinetyOne, FNRes.Numbers.NinetyTwo, FNRes.Numbers.NinetyThree, FNRes.Numbers.NinetyFour, FNRes.Numbers.NinetyFive, FNRes.Numbers.NinetySix, FNRes.Numbers.NinetySeven, FNRes.Numbers.NinetyEight, FNRes.Numbers.NinetyNine
		};

		/// <summary>
		/// Constant false, so every verbose logging branch in the class is skipped.
		/// </summary>
		private const bool verbose = false;

		/// <summary>
		/// Created only in the Activity setter, so it stays null until an activity is attached.
		/// </summary>
		private FNTimer scrollTimer;
		/// <summary>
		/// The key that HandleScrollTimer sends on each tick; it is set by StartScrolling.
		/// </summary>
		private FNKeyCode scrollKeyCode;

		#endregion

		#region Construction

		public FNVoiceCommandReceiver(FNCanvas canvas)
		{
			this.canvas = canvas;
			Initialize();
		}

		/// <summary>
		/// Resets the list to the 19 global commands, dropping anything else it held. The show and
		/// hide keyboard commands are not part of this set. Before an activity is attached,
		/// EnableVoiceCommands finds no speech client and leaves every command disabled.
		/// </summary>
		private void Initialize()
		{
			if (verbose)
				FNLogger.Debug("+FNVoiceCommandReceiver.Initialize");

			// Push relies on this Clear affecting only the live list, because it has already
			// copied the entries into a separate list.
			commands.Clear();
			commands.Add(showTooltipsCommand);
			commands.Add(hideTooltipsCommand);
			commands.Add(showCommandsCommand);
			commands.Add(hideCommandsCommand);
			commands.Add(nextCommand);
			commands.Add(previousCommand);
			commands.Add(scrollDownCommand);
			commands.Add(scrollUpCommand);
			commands.Add(stopCommand);
			commands.Add(goDownCommand);
			commands.Add(goUpCommand);
			commands.Add(goLeftCommand);
			commands.Add(goRightCommand);
			commands.Add(moveDownCommand);
			commands.Add(moveUpCommand);
			commands.Add(moveLeftCommand);
			commands.Add(moveRightCommand);
			commands.Add(pageDownCommand);
			commands.Add(pageUpCommand);

			EnableVoiceCommands(commands);

			if (verbose)
				FNLogger.Debug("-FNVoiceCommandReceiver.Initialize");
		}
		#endregion

		#region Public - Properties

		/// <summary>
		/// Attaching an activity does all the setup of the speech service and detaching it does the
		/// teardown; assigning the same activity again changes nothing.
		/// </summary>
		public Android.App.Activity Activity
		{
			get { return activity; }
			set
			{
				if (verbose)
					FNLogger.Info("+FNVoiceCommandReceiver.Activity: {0}", value == null ? "null" : value.LocalClassName);

				if (value != activity)
				{
					// a scroll of the old activity's timer ends with it
					StopScrolling();
					// unregister from receiving voice commands
					if (activity != null && registered)
						activity.UnregisterReceiver(this);
					registered = false;

					// release speech recognition client if we have one
					if (speechClient != null)
					{
						// Phrases are deleted while the old client still exists, because once it
						// is disposed there is no way left to remove them.
						DisableVoiceCommands(commands);
						speechClient.Dispose();
						speechClient = null;
					}

					// make sure our commands aren't enabled
					foreach (FNVoiceCommand command in commands)
						command.Enabled = false;

					activity = value;
					powerManager = null;

					if (activity != null)
					{
						FNLogger.Info("FNVoiceCommandReceiver.Activity HashCode: {0}", activity.GetHashCode());
						speechClient = new VuzixSpeechClient(activity);
						VuzixSpeechClient.EnableRecognizer(activity, true);   // force SpeechRecognitionService to start recognizing (unless voice off)
						activity.RegisterReceiver(this, new IntentFilter("com.vuzix.action.VOICE_COMMAND"));

						// A failed delete is only logged, and attachment carries on.
						foreach (string command in deleteCommands)
						{
							if (!speechClient.DeletePhrase(command))
								FNLogger.Error("VCR ERROR: DeletePhrase failed for built-in command: {0}", command);
						}

						// Commands are enabled only after the built-in phrases are deleted, so an
						// app phrase that matches a deleted phrase is not removed again by that
						// step.
						registered = true;
						EnableVoiceCommands(commands);

						// Clearing the field first makes the setter see a change, so the existing
						// wake-up phrase is inserted into the new client. The old client is not
						// touched, because the delete branch needs a non-empty field. When the
						// saved phrase is null nothing happens.
						string temp = wakeupCommand;
						wakeupCommand = null;
						WakeUpCommand = temp;

						VuzixSpeechClient.TriggerVoiceAudio(activity, true);      // make SSR generate a tone when the voice command is recognized

						// A new timer is made for each attached activity; any earlier timer was
						// stopped at the top of this branch.
						scrollTimer = new FNTimer(ScrollInterval, HandleScrollTimer, true);

						powerManager = (PowerManager)activity.ApplicationContext.GetSystemService(Context.PowerService);
					}
				}

				if (verbose)
					FNLogger.Info("-FNVoiceCommandReceiver.Activity");
			}
		}

		/// <summary>
		/// Mirrors the last "active" extra received; it is false until one arrives.
		/// </summary>
		public bool IsActive { get; private set; }

		public FNVoiceCommandList Commands
		{
			get { return commands; }
		}

		public FNVoiceCommandsPopup CommandsPopup
		{
			get { return commandsPopup; }
		}
		#endregion

		#region Public - Methods
		/// <summary>
		/// Handles each voice broadcast. It does nothing while the list is empty, and any running
		/// scroll is stopped first. A matched phrase is dispatched in this order: the command's own
		/// Handler, then the built-in global commands when there is no control, then the command's
		/// control when that control is enabled. A command whose control is disabled does nothing
		/// except wake the screen.
		/// </summary>
		public override void OnReceive(Context context, Intent intent)
		{ 
			if (verbose)
				FNLogger.Info("+FNVoiceCommandReceiver.OnReceive");

			if (commands.Count > 0 && intent.Action.Equals("com.vuzix.action.VOICE_COMMAND"))
			{
				StopScrolling();

				if (intent.Extras.ContainsKey("active"))
				{
					IsActive = intent.GetBooleanExtra("active", false);
					if (verbose)
						FNLogger.Info("OnReceive: IsActive = {0}", IsActive);

					ActiveChanged?.Invoke(this, EventArgs.Empty);
				}

				// The "phrase" extra holds the tag that was given to InsertPhrase, which is why
				// the lookup below compares Tag and not the spoken text. When several commands
				// share a tag, Find returns the first.
				string tag = intent.GetStringExtra("phrase");
				if (!string.IsNullOrEmpty(tag))
				{
					if (verbose) 
						FNLogger.Info("+OnReceive: {0}", tag);
					FNVoiceCommand command = commands.Find((c) => c.Tag == tag);
					if (command != null)
					{
						if (command.Handler != null)
						{
							command.Handler(this, new FNVoiceCommandEventArgs(command));
						}
						else if (command.CommandControl == null)
						{
							if (command == showTooltipsCommand)
							{
								// Cycles the tooltip view. Number changes to Text, and any other
								// view, None included, changes to Number.
								canvas.TooltipView = canvas.TooltipView == FNTooltipView.Number ? FNTooltipView.Text : FNTooltipView.Number;
								canvas.Refresh(false);
								canvas.RootControl.RefreshTooltips();
							}
							else if (command == hideTooltipsCommand)
							{
								canvas.TooltipView = FNTooltipView.None;
								canvas.Refresh(false);
								canvas.RootControl.RefreshTooltips();
							}
							else if (command == showCommandsCommand)
							{
								// A second "show help" while the popup exists is ignored. The
								// popup slides up from the bottom edge of the root into its own
								// frame over 0.2 seconds.
								if (commandsPopup == null)
								{
									commandsPopup = new FNVoiceCommandsPopup(canvas);
									commandsPopup.Refresh(false);
									canvas.RootControl.Add(commandsPopup);
									Rectangle frame = commandsPopup.Frame;
									Rectangle beginFrame = frame;
									beginFrame.Y = canvas.RootControl.Bottom;
									canvas.Animate(new FNControlAnimation(0.2f, commandsPopup, FNAnimationFlags.Show, beginFrame, frame));
								}
							}
							else if (command == hideCommandsCommand)
							{
								if (commandsPopup != null)
								{
									Rectangle frame = commandsPopup.Frame;
									Rectangle endFrame = frame;
									endFrame.Y = canvas.RootControl.Bottom;
									// EndHideAnimation runs when this animation finishes;
									// commandsPopup stays set until then, so a repeated "hide
									// help" during the slide starts the animation again.
									canvas.Animate(new FNControlAnimation(0.2f, commandsPopup, FNAnimationFlags.Hide, EndHideAnimation, frame, endFrame));									
								}
							}
							else if (command == showKeyboardCommand)
								canvas.SoftInput.ShowKeyboard();
							else if (command == hideKeyboardCommand)
								canvas.SoftInput.HideKeyboard();
							else if (command == nextCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Tab, FNKeyModifiers.None));
							else if (command == previousCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Tab, FNKeyModifiers.Shift));
							else if (command == scrollDownCommand)
								StartScrolling(FNKeyCode.Down);
							else if (command == scrollUpCommand)
								StartScrolling(FNKeyCode.Up);
							else if (command == stopCommand)
								StopScrolling();
							else if (command == goDownCommand || command == moveDownCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Down, FNKeyModifiers.None));
							else if (command == goUpCommand || command == moveUpCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Up, FNKeyModifiers.None));
							else if (command == goLeftCommand || command == moveLeftCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Left, FNKeyModifiers.None));
							else if (command == goRightCommand || command == moveRightCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.Right, FNKeyModifiers.None));
							else if (command == pageDownCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.PageDown, FNKeyModifiers.None));
							else if (command == pageUpCommand)
								canvas.HandleKeyInput(new FNKeyInput(FNKeyCode.PageUp, FNKeyModifiers.None));
						}
						else if (command.CommandControl.Enabled)
						{
							// A text input is given focus rather than a tap, which is presumably
							// what brings up its input.
							if (command.CommandControl is FNTextInput)
							{
								command.CommandControl.HasFocus = true;
							}
							else
							{
								// For any other control, a down and then an up touch are sent at
								// the centre of its visible rectangle. For example, a visible rect
								// of X 10, Y 20, width 100, height 40 gives the point (60, 40).
								// Odd sizes round down through integer division.
								Rectangle visibleRect = canvas.VisibleControlRect(command.CommandControl);
								Point visiblePoint = new Point((visibleRect.X + (visibleRect.Width / 2)), (visibleRect.Y + (visibleRect.Height / 2)));
								FNTouchInput touchInput = new FNTouchInput(FNInputAction.Down, visiblePoint);
								canvas.HandleTouchInput(touchInput);
								visiblePoint = new Point((visibleRect.X + (visibleRect.Width / 2)), (visibleRect.Y + (visibleRect.Height / 2)));
								touchInput = new FNTouchInput(FNInputAction.Up, visiblePoint);
								canvas.HandleTouchInput(touchInput);
							}

						}

						// pretend to release a wake lock so display wakes up if sleeping
						if (powerManager != null)
						{
							// Acquiring and at once releasing a ScreenBright|AcquireCausesWakeup|
							// OnAfterRelease lock turns the screen on without keeping it on. This
							// runs for every matched command, whatever path handled it.
							PowerManager.WakeLock wakeLock = powerManager.NewWakeLock(WakeLockFlags.ScreenBright | WakeLockFlags.AcquireCausesWakeup | WakeLockFlags.OnAfterRelease, "FNOGL WL");
							wakeLock.Acquire();
							wakeLock.Release();
							wakeLock.Dispose();
						}
					}
					if (verbose)
						FNLogger.Info("-OnReceive");
				}
			}

			if (verbose)
				FNLogger.Info("-FNVoiceCommandReceiver.OnReceive");
		}

		/// <summary>
		/// Runs as the completion callback of the hide animation; it removes and disposes the popup
		/// and clears the field so that "show help" creates a new one.
		/// </summary>
		private void EndHideAnimation(FNAnimation animation)
		{
			canvas.RootControl.Remove(commandsPopup);
			commandsPopup.Dispose();
			commandsPopup = null;
		}

		/// <summary>
		/// Changing the value deletes the old wake word from the client and inserts the new one,
		/// both in lower case. Errors from either call are logged and do not stop the change. The
		/// field and CommandsChanged are updated even when no client exists yet; the Activity
		/// setter applies the phrase later.
		/// </summary>
		public string WakeUpCommand
		{
			get { return wakeupCommand; }
			set
			{
				if (value != wakeupCommand)
				{
					if (!string.IsNullOrEmpty(wakeupCommand) && speechClient != null)
					{
						try
						{
							speechClient.DeletePhrase(wakeupCommand.ToLower());    // must be lower case
						}
						catch (Exception ex)
						{
							FNLogger.Error("VCR EXCEPTION: DeletePhrase for wakeup command {0}\n{1}", wakeupCommand, ex.Message);
						}
					}
					wakeupCommand = value;
					if (!string.IsNullOrEmpty(wakeupCommand) && speechClient != null)
					{
						try
						{
							speechClient.InsertWakeWordPhrase(wakeupCommand.ToLower());   // must be lower case
						}
						catch (Exception ex)
						{
							FNLogger.Error("VCR EXCEPTION: InsertWakeWordPhrase for {0}\n{1}", wakeupCommand, ex.Message);
						}
					}
					CommandsChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Syncs the commands for one root control with its current visible tree. The existing
		/// commands for that root, matched by name, are swapped for the new ones only when the two
		/// sequences differ by FNVoiceCommand's own equality. New commands are appended at the end
		/// of the list.
		/// </summary>
		public void Add(FNControl rootControl)
		{
			if (rootControl != null)
			{
				if (verbose)
					FNLogger.Debug("+FNVoiceCommandReceiver.Add: {0}", rootControl.Name);

				FNVoiceCommandList voiceCommands = GetVoiceCommands(rootControl, rootControl, new FNVoiceCommandList());
				int first;
				// Passing true rebinds the stored commands to this root instance, so a recreated
				// root with the same name takes over its earlier commands.
				FNVoiceCommandList existingCommands = GetExistingCommands(rootControl, out first, true);

				if (!voiceCommands.SequenceEqual(existingCommands))
				{
					if (existingCommands.Count > 0)
					{
						DisableVoiceCommands(existingCommands);
						// RemoveRange assumes the root's commands sit in one contiguous run that
						// starts at first. Add keeps them that way by appending each root's
						// commands together.
						commands.RemoveRange(first, existingCommands.Count);
					}
					if (voiceCommands.Count > 0)
					{
						commands.AddRange(voiceCommands);
						EnableVoiceCommands(voiceCommands);
					}
					CommandsChanged?.Invoke(this, EventArgs.Empty);
				}

				if (verbose) 
					DumpCommands(rootControl.Name, commands);

				if (verbose)
					FNLogger.Debug("-FNVoiceCommandReceiver.Add");
			}
			else
				FNLogger.Error("FNVoiceCommandReceiver.Add: called with rootControl=<null>");
		}

		/// <summary>
		/// Disables and drops every command whose root has the same name as rootControl.
		/// CommandsChanged fires only when something was removed.
		/// </summary>
		public void Remove(FNControl rootControl)
		{
			if (rootControl != null)
			{
				if (verbose)
					FNLogger.Debug("+FNVoiceCommandReceiver.Remove: {0}", rootControl.Name);

				int first;
				// False leaves the RootControl references alone, since these commands are about to
				// be discarded.
				FNVoiceCommandList voiceCommands = GetExistingCommands(rootControl, out first, false);
				if (voiceCommands.Count > 0)
				{
					DisableVoiceCommands(voiceCommands);
					commands.RemoveRange(first, voiceCommands.Count);
					CommandsChanged?.Invoke(this, EventArgs.Empty);
				}

				if (verbose)
					FNLogger.Debug("-FNVoiceCommandReceiver.Remove");
			}
			else
				FNLogger.Error("FNVoiceCommandReceiver.Remove: called with rootControl=<null>");
		}

		/// <summary>
		/// Appends the show and hide keyboard pair once; presence of the show command counts as
		/// presence of both.
		/// </summary>
		public void AddShowHideKeyboardCommands()
		{
			if (!commands.Contains(showKeyboardCommand))
			{
				FNVoiceCommandList showHideCommands = new FNVoiceCommandList();
				showHideCommands.Add(showKeyboardCommand);
				showHideCommands.Add(hideKeyboardCommand);
				commands.AddRange(showHideCommands);
				EnableVoiceCommands(showHideCommands);
				CommandsChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Expects the hide command to follow the show command directly, which holds because
		/// AddShowHideKeyboardCommands always appends them together.
		/// </summary>
		public void RemoveShowHideKeyboardCommands()
		{ 
			int index = commands.IndexOf(showKeyboardCommand);
			if (index != -1)
			{
				FNVoiceCommandList showHideCommands = new FNVoiceCommandList();
				showHideCommands.Add(showKeyboardCommand);
				showHideCommands.Add(hideKeyboardCommand);
				DisableVoiceCommands(showHideCommands);
				commands.RemoveRange(index, showHideCommands.Count);
				CommandsChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Turns on keyboard mode, and only when a speech client exists. The go and move commands
		/// and the last OK command are deleted from the recognizer and removed from the list, and
		/// then key-code phrases are inserted for okay, the four go phrases and the four move
		/// phrases. Calling it again while the mode is on does nothing.
		/// </summary>
		public void AddKeyboardCommands()
		{
			if (speechClient != null && !usingKeyboardCommands)
			{
				usingKeyboardCommands = true;
				FNVoiceCommandList keyboardCommandsToRemove = new FNVoiceCommandList();
				keyboardCommandsToRemove.Add(goDownCommand);
				keyboardCommandsToRemove.Add(goUpCommand);
				keyboardCommandsToRemove.Add(goLeftCommand);
				keyboardCommandsToRemove.Add(goRightCommand);
				keyboardCommandsToRemove.Add(moveDownCommand);
				keyboardCommandsToRemove.Add(moveUpCommand);
				keyboardCommandsToRemove.Add(moveLeftCommand);
				keyboardCommandsToRemove.Add(moveRightCommand);
				// FindLast picks the most recently appended OK, which is the one from the root
				// that was added latest.
				savedOkCommand = commands.FindLast((c) => c.Command.Equals(FNRes.Str.OK, StringComparison.OrdinalIgnoreCase));
				if (savedOkCommand != null)
					keyboardCommandsToRemove.Add(savedOkCommand);
				// Disabling comes before removal because DisableVoiceCommands deletes a phrase
				// only while its command is still marked enabled.
				DisableVoiceCommands(keyboardCommandsToRemove);
				RemoveVoiceCommands(keyboardCommandsToRemove);
				// One try covers both loops, so an exception ends all remaining insertions; a
				// false result is only logged.
				try
				{
					foreach (KeyValuePair<string, Keycode> command in okayAndGoKeyboardCommands)
					{
						bool result = speechClient.InsertKeycodePhrase(command.Key.ToLower(), (int)command.Value);   // must be lower case
						if (verbose)
							FNLogger.Info("InsertKeycodePhrase {0} {1} = {2}", command.Key, (int)command.Value, result);
						if (!result)
							FNLogger.Error("VCR ERROR: InsertKeycodePhrase failed for {0} - {1}", command.Key, (int)command.Value);
					}
					foreach (KeyValuePair<string, Keycode> command in moveKeyboardCommands)
					{
						bool result = speechClient.InsertKeycodePhrase(command.Key.ToLower(), (int)command.Value);   // must be lower case
						if (verbose)
							FNLogger.Info("InsertKeycodePhrase {0} {1} = {2}", command.Key, (int)command.Value, result);
						if (!result)
							FNLogger.Error("VCR ERROR: InsertKeycodePhrase failed for {0} - {1}", command.Key, (int)command.Value);
					}
				}
				catch (Exception ex)
				{
					FNLogger.Error("VCR EXCEPTION: InsertKeycodePhrase for okay\n{0}", ex.Message);
				}

				DumpCommandsShort("AddKeyboardCommands");
			}
		}

		/// <summary>
		/// Undoes AddKeyboardCommands. It deletes the key-code phrases when a client exists, puts
		/// the go, move and saved OK commands back in the list, and then re-enables the whole list;
		/// commands that are already enabled are skipped.
		/// </summary>
		public void RemoveKeyboardCommands()
		{
			if (usingKeyboardCommands)
			{
				usingKeyboardCommands = false;
				if (speechClient != null)
				{
					DumpCommandsShort("RemoveKeyboardCommands start");
					try
					{
						foreach (KeyValuePair<string, Keycode> command in okayAndGoKeyboardCommands)
						{
							bool result = speechClient.DeletePhrase(command.Key.ToLower());   // must be lower case
							if (verbose)
								FNLogger.Info("DeletePhrase {0} = {1}", command.Key, result);
							if (!result)
							{
								DumpCommandsShort("RemoveKeyboardCommands error");
								FNLogger.Error("VCR ERROR: DeletePhrase failed for {0} - {1}", command.Key, (int)command.Value);
							}
						}
						foreach (KeyValuePair<string, Keycode> command in moveKeyboardCommands)
						{
							bool result = speechClient.DeletePhrase(command.Key.ToLower());   // must be lower case
							if (verbose)
								FNLogger.Info("DeletePhrase {0} = {1}", command.Key, result);
							if (!result)
							{
								DumpCommandsShort("RemoveKeyboardCommands error");
								FNLogger.Error("VCR ERROR: DeletePhrase failed for {0} - {1}", command.Key, (int)command.Value);
							}
						}
					}
					catch (Exception ex)
					{
						FNLogger.Error("VCR EXCEPTION: DeletePhrase for okay\n{0}", ex.Message);
					}
				}
				// Each insert goes at index 0, so the list ends up starting with moveRight,
				// moveLeft, moveUp, moveDown, goRight, goLeft, goUp, goDown.
				commands.Insert(0, goDownCommand);
				commands.Insert(0, goUpCommand);
				commands.Insert(0, goLeftCommand);
				commands.Insert(0, goRightCommand);
				commands.Insert(0, moveDownCommand);
				commands.Insert(0, moveUpCommand);
				commands.Insert(0, moveLeftCommand);
				commands.Insert(0, moveRightCommand);
				if (savedOkCommand != null)
				{
					// The saved OK is placed just before the first command that shares its root,
					// which keeps that root's commands contiguous. If that root no longer has any
					// commands, the OK command is dropped.
					int rootIndex = -1;
					for (int index = 0; index < commands.Count; index++)
					{
						if (commands[index].RootControl == savedOkCommand.RootControl)
						{
							rootIndex = index;
							break;
						}
					}
					if (rootIndex != -1)
					{
						commands.Insert(rootIndex, savedOkCommand);
					}
					savedOkCommand = null;
				}
				EnableVoiceCommands(commands);
				DumpCommandsShort("RemoveKeyboardCommands end");
			}
		}

		/// <summary>
		/// Parses the speech client's Dump text into commands ordered by numeric id. A later line
		/// with the same id replaces an earlier one. The first line is skipped, and "\r\n" is
		/// turned into a space so that only bare '\n' separates entries.
		/// </summary>
		public FNVoiceCommandList GetVuzixCommands()
		{
			SortedDictionary<int, FNVoiceCommand> sortedCommands = new SortedDictionary<int, FNVoiceCommand>();
			FNVoiceCommandList vuzixCommands = new FNVoiceCommandList();
			if (speechClient != null)
			{
				string[] lines = speechClient.Dump().Replace("\r\n", " ").Split('\n');
				for (int index = 1; index < lines.Length; index++)
				{
					string line = lines[index];
					// Expects each line to start with a quoted phrase. For example, the line "go
					// up" = 5, "s:go_up" gives phrase go up, id 5 and tag go_up: four characters
					// after the closing quote come before the id, and the tag sits between the
					// quote after ", " and the final character.
					int position = line.IndexOf('"', 1);
					string phrase = line.Substring(1, position - 1);
					line = line.Substring(position + 4);
					position = line.IndexOf(',', 1);
					int id = int.Parse(line.Substring(0, position));
					string tag = line.Substring(position + 3, line.Length - position - 4);
					// Drops the "s:" prefix so that the tag can be compared with command tags.
					if (tag.StartsWith("s:"))
						tag = tag.Substring(2);
					FNVoiceCommand command = new FNVoiceCommand(phrase, null, null);
					command.Tag = tag;
					sortedCommands[id] = command;
				}
				foreach (FNVoiceCommand command in sortedCommands.Values)
					vuzixCommands.Add(command);
			}
			return vuzixCommands;
		}

		public void DumpCommands(string name)
		{
			DumpCommands(name, commands);
		}

		/// <summary>
		/// Builds a tag by turning spaces, slashes and dots into underscores and lowering the case.
		/// For example, "Zoom In/Out." becomes "zoom_in_out_".
		/// </summary>
		public static string GetTag(string command)
		{
			return command.Replace(' ', '_').Replace('/', '_').Replace('.', '_').ToLower();
		}
		#endregion


		#region Private - Methods
		/// <summary>
		/// Walks the control tree depth-first and collects commands into the shared voiceCommands
		/// list, which it also returns. A hidden control is skipped together with its whole
		/// subtree. A control that shows a tooltip always adds an item-number command; its title is
		/// added only if no earlier command in this list already uses that text.
		/// </summary>
		private FNVoiceCommandList GetVoiceCommands(FNControl rootControl, FNControl control, FNVoiceCommandList voiceCommands)
		{
			if (control.Visible)
			{
				if (control.ShowTooltip)
				{
					string itemPhrase;
					// Numbers 1 to 99 are spoken as words. For example, 3 formats ItemNumber with
					// numbers[2], while 0, negative numbers or 150 are formatted as digits.
					if (control.Tooltip.Number > 0 && control.Tooltip.Number <= numbers.Count)
						itemPhrase = string.Format(FNRes.Str.ItemNumber, numbers[control.Tooltip.Number - 1]);
					else
						itemPhrase = string.Format(FNRes.Str.ItemNumber, control.Tooltip.Number);

					FNVoiceCommand voiceCommand = new FNVoiceCommand(rootControl, control, itemPhrase, null, null);
					voiceCommands.Add(voiceCommand);

					// The list being built holds the whole root's commands so far, so a title
					// already taken by an earlier control is not registered again.
					if (voiceCommands.Find((c) => c.Command == control.Tooltip.Title) == null)
					{
						voiceCommand = new FNVoiceCommand(rootControl, control, control.Tooltip.Title, null, null);
						voiceCommands.Add(voiceCommand);
					}
				}
				foreach (FNVoiceCommand voiceCommand in control.VoiceCommands)
				{
					// The control's own commands are reused, not copied, and their RootControl is
					// rewritten to this root; a command is skipped when its text is already in the
					// list.
					if (voiceCommands.Find((c) => c.Command == voiceCommand.Command) == null)
					{
						voiceCommand.RootControl = rootControl;
						voiceCommands.Add(voiceCommand);
					}
				}
				foreach (FNControl childControl in control.Controls)
					GetVoiceCommands(rootControl, childControl, voiceCommands);
			}

			return voiceCommands;
		}

		/// <summary>
		/// Returns the commands whose root has the same Name as rootControl, in list order, with
		/// first set to the index of the earliest one or -1 when there are none. When updateRoot is
		/// true, each match is re-pointed to this root instance.
		/// </summary>
		private FNVoiceCommandList GetExistingCommands(FNControl rootControl, out int first, bool updateRoot)
		{
			first = -1;
			FNVoiceCommandList existingCommands = new FNVoiceCommandList();
			if (rootControl != null)
			{
				for (int index = 0; index < commands.Count; index++)
				{
					FNVoiceCommand command = commands[index];
					if (command.RootControl != null && command.RootControl.Name == rootControl.Name)
					{
						if (first == -1)
							first = index;
						if (updateRoot)
							command.RootControl = rootControl;
						existingCommands.Add(command);
					}
				}
			}
			else
				FNLogger.Error("FNVoiceCommandReceiver.GetExistingCommands: called with rootControl=<null>");

			return existingCommands;
		}

		/// <summary>
		/// Appends an item-number command with the number in digits, only when no command in the
		/// whole list already uses that text. It does not call EnableVoiceCommands, so the phrase
		/// is not registered here.
		/// </summary>
		private bool AddItemCommand(FNControl rootControl, FNControl control)
		{
			if (verbose)
				FNLogger.Debug("+FNVoiceCommandReceiver.AddItemCommand");

			bool added = false;
			if (control != null)
			{
				string command = string.Format(FNRes.Str.ItemNumber, control.Tooltip.Number);
				added = commands.Find((c) => c.Command == command) == null;
				if (added)
				{
					FNVoiceCommand voiceCommand = new FNVoiceCommand(rootControl, control, command, null, null);
					commands.Add(voiceCommand);
					if (verbose)
						FNLogger.Debug("AddItemCommand: {0} - {1}", command, control.Tooltip.Title);
				}
			}

			if (verbose)
				FNLogger.Debug("-FNVoiceCommandReceiver.AddItemCommand: {0}", added);
			return added;
		}

		/// <summary>
		/// Removes each given command with the list's Remove, which takes out the first equal
		/// entry; it does not touch the recognizer.
		/// </summary>
		private void RemoveVoiceCommands(FNVoiceCommandList removeCommands)
		{
			if (verbose)
				FNLogger.Info("+FNVoiceCommandReceiver.RemoveVoiceCommands: {0}", removeCommands.Count);

			foreach (FNVoiceCommand command in removeCommands)
				commands.Remove(command);

			if (verbose)
				DumpCommands("RemoveVoiceCommands1", commands);

			if (verbose)
				FNLogger.Info("-FNVoiceCommandReceiver.RemoveVoiceCommands");
		}

		/// <summary>
		/// Removes every command whose root is this exact instance. The loop runs backwards so that
		/// RemoveAt does not shift the indexes still to be visited.
		/// </summary>
		private void RemoveVoiceCommands(FNControl rootControl)
		{
			if (verbose)
				FNLogger.Info("+FNVoiceCommandReceiver.RemoveVoiceCommands: {0}", rootControl.Name);

			for (int index = commands.Count - 1; index >= 0; index--)
			{
				FNVoiceCommand command = commands[index];
				if (rootControl == command.RootControl)
				{
					commands.RemoveAt(index);
				}
			}

			if (verbose)
				DumpCommands("RemoveVoiceCommands2", commands);

			if (verbose)
				FNLogger.Info("-FNVoiceCommandReceiver.RemoveVoiceCommands");
		}

		/// <summary>
		/// Registers each enabled-false command that has non-empty text and leaves the others
		/// untouched. A built-in phrase with the same lower-case text is deleted first, and then
		/// the phrase is inserted with its lower-cased tag, with Enabled set to the insert result.
		/// An exception leaves Enabled as it was.
		/// </summary>
		private void EnableVoiceCommands(FNVoiceCommandList enableCommands)
		{
			if (verbose)
				FNLogger.Info("+FNVoiceCommandReceiver.EnableVoiceCommands: {0}", enableCommands.Count);

			if (speechClient != null)
			{
				foreach (FNVoiceCommand command in enableCommands)
				{
					string rootName = command.RootControl != null ? command.RootControl.Name : "global";
					string controlName = command.CommandControl != null ? command.CommandControl.Name : rootName;

					if (!string.IsNullOrEmpty(command.Command))
					{
						if (!command.Enabled)
						{
							try
							{
								string c = command.Command.ToLower();
								if (builtinCommands.Contains(c))
								{
									bool result = speechClient.DeletePhrase(c);   // must be lower case
									if (verbose)
										FNLogger.Info("DeletePhrase for built-in: {0} - {1} {2}", result, c, command.Tag);
									if (!result)
									{
										FNLogger.Error("VCR ERROR: DeletePhrase failed for built-in {0}, {1}, {2}, {3}", command.Command, command.Tag, rootName, controlName);
										DumpCommandsShort("EnableVoiceCommands");
									}
								}
							}
							catch (Exception ex)
							{
								FNLogger.Error("VCR EXCEPTION: DeletePhrase for built-in {0}, {1}, {2}, {3}\n{4}", command.Command, command.Tag, rootName, controlName, ex.Message);
							}

							try
							{
								// "ok" in any case is registered as "okay". In keyboard mode
								// "okay" is not inserted at all; the first such command is kept in
								// savedOkCommand and stays disabled.
								string c = command.Command.Equals("ok", StringComparison.OrdinalIgnoreCase) ? "okay" : command.Command;
								if (c != "okay" || !usingKeyboardCommands)
								{
									command.Enabled = speechClient.InsertPhrase(c.ToLower(), command.Tag.ToLower());    // must be lower case
									if (verbose)
										FNLogger.Info("InsertPhrase {0} - {1} {2}", command.Enabled, command.Command, command.Tag);
									if (!command.Enabled)
										FNLogger.Error("VCR ERROR: InsertPhrase failed for {0}, {1}, {2}, {3}", command.Command, command.Tag, rootName, controlName);
								}
								else
								{
									if (savedOkCommand == null)
										savedOkCommand = command;
								}
							}
							catch (Exception ex)
							{
								FNLogger.Error("VCR EXCEPTION: InsertPhrase for {0}, {1}, {2}, {3}\n{4}", command.Command, command.Tag, rootName, controlName, ex.Message);
							}
						}
						else if (verbose)
							FNLogger.Info("Phrase already enabled - {0} {1}", command.Command, command.Tag);
					}
				}
			}

			if (verbose)
				FNLogger.Info("-FNVoiceCommandReceiver.EnableVoiceCommands");
		}

		/// <summary>
		/// Deletes the phrase of each enabled command from the recognizer, using the same "ok" to
		/// "okay" mapping, and then marks every given command disabled, even when no client exists
		/// or the delete fails.
		/// </summary>
		private void DisableVoiceCommands(FNVoiceCommandList disableCommands)
		{
			if (verbose)
				FNLogger.Info("+FNVoiceCommandReceiver.DisableVoiceCommands");

			foreach (FNVoiceCommand command in disableCommands)
			{
				if (speechClient != null && command.Enabled)
				{
					string rootName = command.RootControl != null ? command.RootControl.Name : "global";
					string controlName = command.CommandControl != null ? command.CommandControl.Name : rootName;
					try
					{
						string c = command.Command.Equals("ok", StringComparison.OrdinalIgnoreCase) ? "okay" : command.Command;
						bool result = speechClient.DeletePhrase(c.ToLower());    // must be lower case
						if (verbose)
							FNLogger.Info("DeletePhrase {0} - {1} {2}", result, command.Command, command.Tag);
						if (!result)
						{
							FNLogger.Error("VCR ERROR: DeletePhrase failed for {0}, {1}, {2}, {3}", command.Command, command.Tag, rootName, controlName);
							DumpCommandsShort("DisableVoiceCommands");
						}
					}
					catch (Exception ex)
					{
						FNLogger.Error("VCR EXCEPTION: DeletePhrase for {0}, {1}, {2}, {3}\n{4}", command.Command, command.Tag, rootName, controlName, ex.Message);
					}
				}
				command.Enabled = false;
			}

			if (verbose)
				FNLogger.Info("-FNVoiceCommandReceiver.DisableVoiceCommands");
		}

		/// <summary>
		/// Logs each command in the list and then the recognizer's own phrases through
		/// GetVuzixCommands, so the two sets can be compared.
		/// </summary>
		private void DumpCommands(string name, FNVoiceCommandList dumpCommands)
		{
			FNLogger.Info("+DumpCommands: {0} - {1}", dumpCommands.Count, name);
			for (int index = 0; index < dumpCommands.Count; index++)
			{
				FNVoiceCommand command = dumpCommands[index];
				FNLogger.Info("{0} - {1} {2} {3} {4} {5}", index, command.Enabled, command.Command, command.Tag,
					command.RootControl != null ? command.RootControl.Name : "global",
					command.CommandControl != null ? command.CommandControl.Name : "global");
			}
			FNVoiceCommandList vuzixCommands = GetVuzixCommands();
			FNLogger.Info("Vuzix: {0}", vuzixCommands.Count);
			for (int index = 0; index < vuzixCommands.Count; index++)
			{
				FNVoiceCommand command = vuzixCommands[index];
				FNLogger.Info("{0} - {1} {2}", index, command.Command, command.Tag);
			}
			FNLogger.Info("-DumpCommands");
		}

		/// <summary>
		/// Logs one compact line for the list, each entry written as T or F for Enabled plus its
		/// text, and one line for the recognizer's phrases.
		/// </summary>
		private void DumpCommandsShort(string name)
		{
			string text = "";
			foreach (FNVoiceCommand command in commands)
			{
				if (text.Length != 0)
					text += ",";
				text = text + (command.Enabled ? "T" : "F") + "-" + command.Command;
			}
			FNLogger.Info("{0}: {1} - {2}", name, commands.Count, text);

			FNVoiceCommandList vuzixCommands = GetVuzixCommands();
			text = "";
			foreach (FNVoiceCommand command in vuzixCommands)
			{
				if (text.Length != 0)
					text += ",";
				text += command.Command;
			}
			FNLogger.Info("{0}: {1} - {2}", name, vuzixCommands.Count, text);
		}
		#endregion

		#region Scrolling
		/// <summary>
		/// Sends the first scroll step at once and then starts the repeating timer for later steps.
		/// </summary>
		public void StartScrolling(FNKeyCode keyCode)
		{
			scrollKeyCode = keyCode;
			HandleScrollTimer(this, EventArgs.Empty);
			// scrollTimer exists only after an activity has been set, so before then only the
			// first step is sent.
			if (scrollTimer != null)
				scrollTimer.Start();
		}

		/// <summary>
		/// Safe to call before any activity is attached, since it checks for a null timer.
		/// </summary>
		public void StopScrolling()
		{
			if (scrollTimer != null && scrollTimer.Enabled)
				scrollTimer.Stop();
		}

		/// <summary>
		/// Sends one key press of scrollKeyCode to the canvas; it serves both as the timer callback
		/// and as the first immediate step.
		/// </summary>
		private void HandleScrollTimer(object sender, EventArgs e)
		{
			canvas.HandleKeyInput(new FNKeyInput(scrollKeyCode, FNKeyModifiers.None));
		}
		#endregion

		#region Push and Pop
		/// <summary>
		/// Saves the current list and replaces it with the global set, for example while a modal
		/// layer takes over. The saved commands are disabled first so that their phrases leave the
		/// recognizer; Pop re-enables them.
		/// </summary>
		public void Push()
		{
			if (verbose)
				FNLogger.Debug("+FNVoiceCommandReceiver.Push");

			DisableVoiceCommands(commands);
			FNVoiceCommandList saveCommands = new FNVoiceCommandList();
			saveCommands.AddRange(commands);
			stack.Add(saveCommands);
			Initialize();
			CommandsChanged?.Invoke(this, EventArgs.Empty);

			if (verbose)
				FNLogger.Debug("-FNVoiceCommandReceiver.Push");
		}

		/// <summary>
		/// Restores the last saved list object itself, not a copy, after disabling the current one.
		/// It does nothing when nothing has been pushed.
		/// </summary>
		public void Pop()
		{
			if (verbose)
				FNLogger.Debug("+FNVoiceCommandReceiver.Pop");

			if (stack.Count > 0)
			{
				DisableVoiceCommands(commands);
				commands = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				EnableVoiceCommands(commands);
				CommandsChanged?.Invoke(this, EventArgs.Empty);
			}

			if (verbose)
				FNLogger.Debug("-FNVoiceCommandReceiver.Pop");
		}
		#endregion
	}
}
