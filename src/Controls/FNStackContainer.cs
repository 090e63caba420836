/*
 * Keeps a stack of full-size screens and shows the topmost one below a shared title bar, switching
 * between screens with sliding animations. Push and Pop update the stack, the back button and the
 * title bar's left and right controls together. They then either lay out the new top at once, or
 * start parallel frame animations for the two screens, for the bar when its visibility changes,
 * and for one of two alternating title labels. The slide-end callbacks finish the switch through
 * EndPushPop, which adds the new top's bar controls, renumbers tooltips and hides the old screen.
 * Refresh lays out the bar, the top screen and the title from the top's ContainerInfo. Pushing and
 * Popping are raised before the stack changes; Pushed and Popped are raised once a switch
 * completes, which for animated moves happens in animation callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.Res;
using OpenTK.Graphics.ES11;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A screen stays a child of the container while it is on the stack; screens below the top are
	/// hidden when a switch finishes, not removed.
	/// </summary>
	public class FNStackContainer : FNControl
	{
		/// <summary>
		/// Duration given to every screen, title bar and title label animation of a push or pop, so
		/// all parts of a switch move in step.
		/// </summary>
		public static float DefaultAnimationTime = 0.4f;
		/// <summary>
		/// When this is non-null, the title bar is an image built from this bitmap and takes its
		/// height (see TitleBarHeight); DefaultTitleBarHeight and DefaultTitleBarColor apply only
		/// when it is null.
		/// </summary>
		public static FNBitmap DefaultTitleBar = FNRes.Image.Bar;
		public static int DefaultTitleBarHeight = FNCanvas.Scale(50);
		/// <summary>
		/// These defaults are copied into instance fields at construction, so changing one affects
		/// only containers created afterwards.
		/// </summary>
		public static int DefaultLeftControlOffset = 0;
		public static Point DefaultControlOffsets = Point.Empty;
		public static Point DefaultTitleOffsets = Point.Empty;
		public static Color DefaultTitleBarColor = Color.Transparent;
		public static Color DefaultBackgroundColor = Color.Black;
		/// <summary>
		/// Added on both sides of the back button's title text width to get the button's width.
		/// </summary>
		public static int DefaultBackButtonPadding = FNCanvas.Scale(16);
		/// <summary>
		/// Gap kept between the bar's edges, the back button, each visible left or right control
		/// and the title area.
		/// </summary>
		public static int DefaultPadding = FNCanvas.Scale(2);

		/// <summary>
		/// Screens in push order: the last entry is Top, and the entry before it supplies the back
		/// button's title.
		/// </summary>
		protected FNControlList stack = new FNControlList();
		protected FNControl titleBar;
		/// <summary>
		/// Two labels take turns as the shown title, so one can slide out while the other slides
		/// in; titleLabel points at the current one and is switched in the outgoing label's end
		/// callback.
		/// </summary>
		protected FNLabel titleLabel, titleLabel1, titleLabel2;
		protected FNButton backButton;
		/// <summary>
		/// Title-bar controls currently added for Top, recorded so they can be taken off the bar
		/// before another screen's controls go on.
		/// </summary>
		protected FNControlList leftControls = new FNControlList();
		protected FNControlList rightControls = new FNControlList();
		protected int leftControlOffset = DefaultLeftControlOffset;
		protected Point titleOffsets = DefaultTitleOffsets;
		protected bool capitalizeTitle;
		protected Point controlOffsets = DefaultControlOffsets;
		/// <summary>
		/// Screen most recently taken off the stack; FirePopped reports it and may dispose it.
		/// </summary>
		protected FNControl poppedControl;

		public event FNBackButtonTappedEventHandler BackButtonTapped;
		public event FNStackEventHandler Pushing, Pushed, Popping, Popped;


		#region Init and dealloc ------------------------------

		/// <summary>
		/// Starts with an empty stack and builds the bar with both title labels and a hidden back
		/// button; the bar gets its real frame later from SetTitleBarFrame.
		/// </summary>
		public FNStackContainer(FNCanvas canvas, string name) : base(canvas, name, Rectangle.Empty, 0, DefaultBackgroundColor)
		{
			InputTypes = FNInputType.Key | FNInputType.Tab;

			// The plain-control bar starts 100 wide until SetTitleBarFrame stretches it to the
			// container's width.
			if (DefaultTitleBar != null)
				titleBar = new FNImage(canvas, "titleBar", DefaultTitleBar, true);
			else
				titleBar = new FNControl(canvas, "titleBar", new Rectangle(0, 0, 100, DefaultTitleBarHeight),
					DefaultTitleBarColor);
			titleBar.InputTypes = FNInputType.Key | FNInputType.Tab;
			titleBar.TouchEnabled = true;
			// Added before any screen; Push brings it back to the front after each new screen is
			// added, so it stays above them.
			Add(titleBar);

			titleLabel1 = FNUtils.CreateLabel(canvas, "titleLabel1", FNFont.DefaultTitleFontSize, true);
			titleLabel1.Alignment = FNTextAlignment.TopCenter;
			titleBar.Add(titleLabel1);
			titleLabel2 = FNUtils.CreateLabel(canvas, "titleLabel2", FNFont.DefaultTitleFontSize, true);
			titleLabel2.Alignment = FNTextAlignment.TopCenter;
			// Only the current label is shown at rest; the spare one is revealed by its Show
			// animation during a switch.
			titleLabel2.Visible = false;
			titleBar.Add(titleLabel2);
			titleLabel = titleLabel1;

			// Tapping runs HandleBackButtonTapped, which pops unless a BackButtonTapped handler
			// cancels.
			backButton = FNUtils.CreateSmallBackButton(canvas, HandleBackButtonTapped);
			backButton.Visible = false;
			titleBar.Add(backButton);
			// Same number NumberContainerControls gives the back button, which it numbers first
			// when visible.
			backButton.Tooltip.Number = firstTooltip;
			backButton.Tooltip.Position = FNTooltipPosition.TopAfter;
		}

		/// <summary>
		/// With an empty stack, Push lays the screen out directly, so no animation runs here
		/// whatever the flag says.
		/// </summary>
		public FNStackContainer(FNCanvas canvas, string name, FNControl control) : this(canvas, name)
		{
			Push(control, true);
		}

		/// <summary>
		/// Removes and disposes every stacked screen, both title labels, the back button and the
		/// bar; the fields are cleared whether or not disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (stack != null)
				{
					foreach (FNControl control in stack)
					{
						Remove(control);
						control.Dispose();
					}
					stack.Clear();
				}

				// The bar's children are removed and disposed before the bar itself, while
				// titleBar is still set.
				if (titleLabel1 != null)
				{
					titleBar.Remove(titleLabel1);
					titleLabel1.Dispose();
				}

				if (titleLabel2 != null)
				{
					titleBar.Remove(titleLabel2);
					titleLabel2.Dispose();
				}

				if (backButton != null)
				{
					titleBar.Remove(backButton);
					backButton.Dispose();
				}

				if (titleBar != null)
				{
					Remove(titleBar);
					titleBar.Dispose();
				}
			}

			// With titleBar null, any later Refresh call does nothing.
			stack = null;
			titleBar = null;
			titleLabel = null;
			titleLabel1 = titleLabel2 = null;
			backButton = null;

			base.Dispose(disposing);
		}

		#endregion


		#region Public methods --------------------------------

		/// <summary>
		/// Works only when a refresh is pending or forced and the bar exists. It lays out the bar,
		/// the top screen (unless that screen is animating) and the back button and bar controls,
		/// then places the current title label unless that label is animating.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && titleBar != null)
			{
				// position the top control, if any
				SetTitleBarFrame();
				// Title area used when the stack is empty: the bar width less DefaultPadding on
				// each side, e.g. a 320-wide bar with padding 2 gives X 2 and width 316.
				Rectangle titleLabelFrame = new Rectangle(DefaultPadding, 0, titleBar.Width -
					DefaultPadding * 2, titleBar.Height);
				if (stack.Count > 0)
				{
					FNControl top = Top;
					if (!top.Animating)
						SetControlFrame(top);
					// positionControls true also moves the back button and the visible left and
					// right controls, and narrows the title area to the gap between them.
					titleLabelFrame = GetTitleLabelFrame(Top, backButton.Title, true);
				}

				if (!titleLabel.Animating)
				{
					// Empty title for an empty stack; otherwise the top's title, upper-cased when
					// CapitalizeTitle is set.
					string title = Top != null ? capitalizeTitle ? Top.ContainerInfo.Title.ToUpper() : Top.ContainerInfo.Title : "";
					titleLabel.Location = GetTitleLabelLocation(titleLabelFrame, titleLabel, title);
				}

				base.Refresh(force);
			}
		}

		/// <summary>
		/// Full width at y 0, or parked one bar height above the top edge (y -50 for a 50-high bar)
		/// when there is no screen or the screen has NoTitleBar.
		/// </summary>
		Rectangle GetTitleBarFrame(FNControl control)
		{
			bool noTitleBar = (control == null || control.ContainerInfo.NoTitleBar);
			return new Rectangle(0, noTitleBar ? -titleBar.Height : 0, Width, titleBar.Height);
		}

		void SetTitleBarFrame()
		{
			titleBar.Frame = GetTitleBarFrame(Top);
			// An animated switch to a screen without a title bar hides the bar at its end.
			titleBar.Visible = true;
		}

		/// <summary>
		/// Sets the label's font, text and size as a side effect, so callers can read the label's
		/// Size after calling it.
		/// </summary>
		Point GetTitleLabelLocation(Rectangle titleLabelFrame, FNLabel titleLabel, string title)
		{
			// center the X coordinate within the title bar unless that would make the title
			// overlap a left or right control
			titleLabel.Font = FNUtils.GetTitleFont(canvas, ref title, FNFont.DefaultTitleFontSize, titleLabelFrame.Size, 0);
			titleLabel.Text = title;
			// Refreshed before its Width and Height are read below.
			titleLabel.Refresh();
			float center = titleBar.Width / 2f;
			float halfWidth = titleLabel.Width / 2f;
			int x = (int)(center - halfWidth);
			// E.g. a 320-wide bar and a 100-wide label give x 110; if the title area starts at
			// 120, then 160-50-2 = 108 < 120, so x becomes 122.
			if (center - halfWidth - DefaultPadding < titleLabelFrame.X)
				x = titleLabelFrame.X + DefaultPadding;
			else if (center + halfWidth + DefaultPadding >= titleLabelFrame.Right)
				x = titleLabelFrame.Right - titleLabel.Width - DefaultPadding;

			return new Point(x, titleLabelFrame.Y + (titleLabelFrame.Height - titleLabel.Height) / 2 + titleOffsets.Y);
		}

		/// <summary>
		/// Measures the free strip between the back button plus visible left controls and the
		/// visible right controls. With positionControls false it only measures, so Push and Pop
		/// can place the incoming title before the new screen's controls are added; with true it
		/// also moves those controls.
		/// </summary>
		Rectangle GetTitleLabelFrame(FNControl control, string backButtonTitle, bool positionControls = false)
		{
			Rectangle titleBarFrame = GetTitleBarFrame(control);
			Rectangle titleLabelFrame = new Rectangle(DefaultPadding, 0, titleBarFrame.Width - DefaultPadding * 2, titleBarFrame.Height);
			bool found = false;
			// Left cursor; each placed item advances it by its width plus DefaultPadding.
			int nextX = DefaultPadding + leftControlOffset;

			// position the back button if it's visible
			if (!string.IsNullOrEmpty(backButtonTitle))
			{
				// E.g. a title 40 wide with padding 16 gives a 72-wide button.
				int width = (int)backButton.TitleLabel.Font.StringSize(backButtonTitle).Width + DefaultBackButtonPadding * 2;
				if (positionControls)
				{
					backButton.Width = width;
					backButton.Location = new Point(nextX + controlOffsets.X,
						(titleBar.Height - backButton.Height) / 2 + controlOffsets.Y);
				}
				nextX += width + DefaultPadding;
				found = true;
			}

			// position the left controls if any are visible
			foreach (FNControl lc in control.ContainerInfo.LeftControls)
			{
				if (lc.Visible)
				{
					if (positionControls)
						lc.Location = new Point(nextX + controlOffsets.X,
							(titleBar.Height - lc.Height) / 2 + controlOffsets.Y);
					nextX += lc.Width + DefaultPadding;
					found = true;
				}
			}

			// if we found any visible left controls we need to adjust the title bar frame
			if (found)
			{
				// The title area starts where the left cursor stopped: with X 2 and cursor 78,
				// width shrinks by 76 and X becomes 78.
				titleLabelFrame.Width -= nextX - titleLabelFrame.X;
				titleLabelFrame.X = nextX;
			}
			found = false;

			// position the right controls if there are any visible
			nextX = titleBarFrame.Width - DefaultPadding;
			foreach (FNControl rc in control.ContainerInfo.RightControls)
			{
				if (rc.Visible)
				{
					nextX -= rc.Width;
					if (positionControls)
						rc.Location = new Point(nextX - controlOffsets.X,
							(titleBar.Height - rc.Height) / 2 + controlOffsets.Y);
					nextX -= DefaultPadding;
					found = true;
				}
			}

			// if we found any visible right controls we need to adjust the title bar frame
			if (found)
				titleLabelFrame.Width -= titleBarFrame.Width - nextX - DefaultPadding;

			// The right trim removes everything from the cursor to the padding: a 320 bar with one
			// 40-wide control puts the cursor at 276, so width shrinks by 320-276-2 = 42.
			return titleLabelFrame;
		}

		/// <summary>
		/// Fills the container below the bar, or all of it when the screen is null or has
		/// NoTitleBar; e.g. height 480 with a 50-high bar gives y 50, height 430. FNStackAnimation
		/// also calls this to retarget a slide after a resize.
		/// </summary>
		public Rectangle GetControlFrame(FNControl control)
		{
			int cy = control != null && !control.ContainerInfo.NoTitleBar ? titleBar.Height : 0;
			return new Rectangle(0, cy, Width, Height - cy);
		}

		void SetControlFrame(FNControl control)
		{
			control.Frame = GetControlFrame(control);
		}

		/// <summary>
		/// Top gets the key first; the container's own handling runs only when Top leaves it
		/// unhandled.
		/// </summary>
		public override void HandleKeyInput(FNKeyInput input)
		{
			if (Top != null)
				Top.HandleKeyInput(input);
			if (!input.Handled)
				base.HandleKeyInput(input);
		}

		/// <summary>
		/// Focus belongs to Top, falling back to the container itself only when the stack is empty.
		/// </summary>
		public override bool HasFocus
		{
			get
			{
				if (Top == null)
					return base.HasFocus;

				return Top.HasFocus;
			}
			set
			{
				if (Top != null)
					Top.HasFocus = value;
				else
					base.HasFocus = value;
			}
		}

		/// <summary>
		/// A null screen is ignored. The screen is appended, attached and added hidden, and the
		/// back button takes the title of the screen beneath. Then one of three paths runs: a first
		/// screen is shown at once, an animated push slides everything, or a plain push swaps
		/// frames in this call.
		/// </summary>
		public virtual void Push(FNControl control, bool animate = true)
		{
			if (control == null)
				return;

			FNControl oldTop = Top;
			Pushing?.Invoke(this, new FNStackEventArgs(oldTop, control));

			control.Visible = false;
			stack.Add(control);
			control.ContainerInfo.Container = this;
			Add(control);
			Controls.BringToFront(titleBar);
			// Shown only when a screen lies beneath and the new screen does not set NoBackButton.
			backButton.Visible = (stack.Count > 1 && !control.ContainerInfo.NoBackButton);
			backButton.Title = backButton.Visible ? stack[stack.Count - 2].ContainerInfo.BackButtonTitle : "";
			backButton.Tooltip.Title = backButton.Title;

			// No previous screen: laid out and shown directly, and the animate flag is ignored.
			if (oldTop == null)
			{
				SetTitleBarFrame();
				SetControlFrame(control);
				control.Visible = true;
				control.HasFocus = true;
				EndPushPop();
				FirePushed();
			}
			else if (animate)
			{
				// remove the old container controls
				RemoveContainerControls();

				StartPushPop();

				Rectangle oldFrame, newFrame;

				// slide the new container in from the right
				newFrame = GetControlFrame(control);
				// Starts one container width to the right, e.g. X 320 sliding to 0.
				oldFrame = newFrame;
				oldFrame.X = Width;
				// When the slide ends, EndPushAnimation adds the new bar controls, renumbers
				// tooltips and hides oldTop.
				canvas.Animate(new FNStackAnimation(DefaultAnimationTime, this, oldTop, control,
					FNAnimationFlags.Show, EndPushAnimation, oldFrame, newFrame));

				// slide the old container off to the left
				oldFrame = oldTop.Frame;
				newFrame = oldFrame;
				newFrame.X = -(Width);
				canvas.Animate(new FNControlAnimation(DefaultAnimationTime, oldTop,
					FNAnimationFlags.Hide, oldTop.Frame, newFrame));

				// handle title bar visibility
				if (oldTop.ContainerInfo.NoTitleBar != control.ContainerInfo.NoTitleBar)
				{
					FNAnimationFlags animateFlags;

					// Toward a bar-less screen, the bar slides left off-screen; toward a screen
					// with a bar, it enters from the right to its normal frame.
					if (control.ContainerInfo.NoTitleBar)
					{
						animateFlags = FNAnimationFlags.Hide;
						oldFrame = titleBar.Frame;
						newFrame = oldFrame;
						newFrame.X -= titleBar.Width;
					}
					else
					{
						animateFlags = FNAnimationFlags.Show;
						newFrame = GetTitleBarFrame(control);
						oldFrame = newFrame;
						oldFrame.X += oldFrame.Width;
					}
					canvas.Animate(new FNControlAnimation(DefaultAnimationTime, titleBar,
						animateFlags, oldFrame, newFrame));
				}

				// handle title label animation
				Rectangle titleLabelFrame = GetTitleLabelFrame(control,
					(stack.Count > 1 && !control.ContainerInfo.NoBackButton) ? stack[stack.Count - 2].ContainerInfo.BackButtonTitle : "");
				string title = capitalizeTitle ? control.ContainerInfo.Title.ToUpper() : control.ContainerInfo.Title;
				// The spare label, the one not currently shown.
				FNLabel newTitleLabel = titleLabel == titleLabel1 ? titleLabel2 : titleLabel1;
				// Only measures, because the new screen's bar controls are added when its slide
				// ends.
				newFrame.Location = GetTitleLabelLocation(titleLabelFrame, newTitleLabel, title);
				newFrame.Size = newTitleLabel.Size;
				oldFrame = newFrame;
				// The new title enters from the bar's right edge.
				oldFrame.X = titleBar.Width;
				canvas.Animate(new FNControlAnimation(DefaultAnimationTime, newTitleLabel, FNAnimationFlags.Show, null, oldFrame, newFrame));

				newFrame = titleLabel.Frame;
				oldFrame = newFrame;
				newFrame.X = -titleLabel.Width;
				// The outgoing label's end callback makes the new label current, focuses the new
				// screen and fires Pushed, so Pushed comes from this animation and not from the
				// screen slide.
				canvas.Animate(new FNControlAnimation(DefaultAnimationTime, titleLabel, FNAnimationFlags.Hide, (animation) =>
				{
					titleLabel = newTitleLabel;
					control.HasFocus = true;
					FirePushed();
				}, titleLabel.Frame, newFrame));
			}
			else
			{
				// Without animation the switch finishes in this call: the current label is reused
				// with the new title, and EndPushPop hides oldTop.
				RemoveContainerControls();

				StartPushPop();
				titleLabel.Text = capitalizeTitle ? control.ContainerInfo.Title.ToUpper() : control.ContainerInfo.Title;

				SetTitleBarFrame();
				SetControlFrame(control);

				control.Visible = true;
				control.HasFocus = true;

				oldTop.Visible = false;
				EndPushPop(oldTop);
				FirePushed();
			}

			// The next Refresh places the back button, bar controls and title for the new top.
			SetNeedsRefresh();
		}

		/// <summary>
		/// Returns the removed screen, or null with no events when the stack is empty; Popping gets
		/// the removed screen and the one that will be shown.
		/// </summary>
		public virtual FNControl Pop(bool animate = true)
		{
			poppedControl = Top;
			if (poppedControl != null)
			{
				FNControl nextTop = stack.Count > 1 ? stack[stack.Count - 2] : null;
				Popping?.Invoke(this, new FNStackEventArgs(poppedControl, nextTop));

				stack.Remove(poppedControl);
				poppedControl.ContainerInfo.Container = null;
				RemoveContainerControls();
				// Top is now the screen beneath; with an empty stack the count test fails first,
				// so Top is not read.
				backButton.Visible = (stack.Count > 1 && !Top.ContainerInfo.NoBackButton);
				backButton.Title = backButton.Visible ? stack[stack.Count - 2].ContainerInfo.BackButtonTitle : "";
				backButton.Tooltip.Title = backButton.Title;

				// Last screen removed: no animation, and the next Refresh parks the bar above the
				// top edge.
				if (stack.Count == 0)
				{
					StartPushPop();

					poppedControl.Visible = false;
					Remove(poppedControl);
					EndPushPop();
					FirePopped();
				}
				else if (animate)
				{
					StartPushPop();

					FNControl newTop = Top;
					Rectangle oldFrame, newFrame;

					// slide the new container in from the left
					newFrame = GetControlFrame(newTop);
					oldFrame = newFrame;
					// The revealed screen enters from the left, at -Width.
					oldFrame.X = -Width;
					canvas.Animate(new FNStackAnimation(DefaultAnimationTime, this, poppedControl, newTop,
						FNAnimationFlags.Show, EndPopNewAnimation, oldFrame, newFrame));

					// slide the old container off to the right
					oldFrame = poppedControl.Frame;
					newFrame = oldFrame;
					newFrame.X = Width;
					// EndPopOldAnimation removes the popped screen, focuses the new top and fires
					// Popped; EndPopNewAnimation adds the new top's controls, renumbers tooltips
					// and hides the popped screen.
					canvas.Animate(new FNControlAnimation(DefaultAnimationTime, poppedControl,
						FNAnimationFlags.Hide, EndPopOldAnimation, poppedControl.Frame, newFrame));

					// handle title bar visibility
					if (poppedControl.ContainerInfo.NoTitleBar != newTop.ContainerInfo.NoTitleBar)
					{
						FNAnimationFlags animateFlags;

						// Mirrors Push: the bar leaves to the right or enters from the left.
						if (newTop.ContainerInfo.NoTitleBar)
						{
							animateFlags = FNAnimationFlags.Hide;
							oldFrame = titleBar.Frame;
							newFrame = oldFrame;
							newFrame.X += titleBar.Width;
						}
						else
						{
							animateFlags = FNAnimationFlags.Show;
							newFrame = GetTitleBarFrame(newTop);
							oldFrame = newFrame;
							oldFrame.X -= oldFrame.Width;
						}
						canvas.Animate(new FNControlAnimation(DefaultAnimationTime, titleBar,
							animateFlags, oldFrame, newFrame));
					}

					// handle title label animation
					Rectangle titleLabelFrame = GetTitleLabelFrame(newTop,
						(stack.Count > 1 && !newTop.ContainerInfo.NoBackButton) ? stack[stack.Count - 2].ContainerInfo.BackButtonTitle : "");
					string title = capitalizeTitle ? newTop.ContainerInfo.Title.ToUpper() : newTop.ContainerInfo.Title;
					FNLabel newTitleLabel = titleLabel == titleLabel1 ? titleLabel2 : titleLabel1;
					newFrame.Location = GetTitleLabelLocation(titleLabelFrame, newTitleLabel, title);
					newFrame.Size = newTitleLabel.Size;
					oldFrame = newFrame;
					// The new title enters from the left, one label width off-screen.
					oldFrame.X = -newTitleLabel.Width;
					canvas.Animate(new FNControlAnimation(DefaultAnimationTime, newTitleLabel, FNAnimationFlags.Show, null, oldFrame, newFrame));

					newFrame = titleLabel.Frame;
					oldFrame = newFrame;
					newFrame.X = titleBar.Width;
					// Only switches the current label; focus and Popped are handled by
					// EndPopOldAnimation.
					canvas.Animate(new FNControlAnimation(DefaultAnimationTime, titleLabel, FNAnimationFlags.Hide, (animation) =>
					{
						titleLabel = newTitleLabel;
					}, titleLabel.Frame, newFrame));
				}
				else
				{
					// Without animation the popped screen is removed now and the top beneath is
					// laid out and shown.
					StartPushPop();
					poppedControl.Visible = false;
					Remove(poppedControl);

					FNControl top = Top;
					titleLabel.Text = capitalizeTitle ? top.ContainerInfo.Title.ToUpper() : top.ContainerInfo.Title;

					SetTitleBarFrame();
					SetControlFrame(top);
					top.Visible = true;
					top.HasFocus = true;

					EndPushPop(poppedControl);
					FirePopped();
				}
			}

			SetNeedsRefresh();
			return poppedControl;
		}

		/// <summary>
		/// Pops without animation until empty, so Popping and Popped fire once per screen, topmost
		/// first; after dispose stack is null and the loop does not run.
		/// </summary>
		public virtual void PopAll()
		{
			while (stack?.Count > 0)
			{
				Pop(false);
			}
		}

		/// <summary>
		/// Removes every screen above the root without animation, raising Popping and Popped for
		/// each, then shows the root with no back button; with one screen or none nothing happens.
		/// </summary>
		public virtual void PopToRoot()
		{
			if (stack != null && stack.Count > 1)
			{
				while (stack.Count > 1)
				{
					poppedControl = Top;
					Popping?.Invoke(this, new FNStackEventArgs(poppedControl, stack[stack.Count - 2]));

					stack.Remove(poppedControl);
					poppedControl.ContainerInfo.Container = null;
					RemoveContainerControls();
					poppedControl.Visible = false;
					Remove(poppedControl);
					FirePopped();
				}

				FNControl control = Top;
				StartPushPop();
				SetTitleBarFrame();
				SetControlFrame(control);
				control.Visible = true;
				control.HasFocus = true;
				titleLabel.Text = capitalizeTitle ? control.ContainerInfo.Title.ToUpper() : control.ContainerInfo.Title;
				backButton.Visible = false;
				backButton.Title = "";
				EndPushPop();
				SetNeedsRefresh();
			}
		}

		#endregion


		#region Push/pop implementation -----------------------

		void StartPushPop()
		{
		}

		/// <summary>
		/// Finishes a switch for the current Top: it adds Top's bar controls, lays Top out,
		/// renumbers tooltips from firstTooltip and hides oldTop if one is given. Non-animated
		/// switches call it directly; animated ones call it from the slide-end callbacks.
		/// </summary>
		void EndPushPop(FNControl oldTop = null)
		{
			FNControl control = Top;

			// add new container controls
			if (control != null)
			{
				AddContainerControls(control);
				// laid out first, so what its layout shows (a tree's rows) is numbered and registered
				control.RefreshAll();
			}

			// end pushing
			NumberTooltips(firstTooltip);
			RefreshTooltips();
			if (oldTop != null)
				oldTop.Visible = false;

			// Registered with the canvas's voice command receiver only while the container is
			// shown inside a parent.
			if (Visible && Parent != null)
				canvas.VoiceCommandReceiver.Add(this);
		}

		void EndPushAnimation(FNAnimation animation)
		{
			// OldTop is the screen that was on top before the push.
			EndPushPop(((FNStackAnimation)animation).OldTop);
		}

		void EndPopOldAnimation(FNAnimation animation)
		{
			// animation.control is the screen that slid out.
			Remove(animation.control);
			if (Top != null)
				Top.HasFocus = true;
			// the screen whose slide ended, though a second pop may have begun since
			poppedControl = animation.control;
			FirePopped();
		}

		void EndPopNewAnimation(FNAnimation animation)
		{
			EndPushPop(((FNStackAnimation)animation).OldTop);
		}

		/// <summary>
		/// Screen slide that remembers the replaced screen. While it runs, it recomputes its end
		/// frame on each container resize, so the slide still lands on the full-size frame.
		/// </summary>
		class FNStackAnimation : FNControlAnimation
		{
			FNStackContainer stack;
			/// <summary>
			/// Ensures the Resized handler is detached only once, even if End runs again.
			/// </summary>
			bool attached;

			public FNStackAnimation(float duration, FNStackContainer stack, FNControl oldTop, FNControl control,
				FNAnimationFlags flags, Rectangle fromFrame, Rectangle toFrame) : base(duration, control, flags, fromFrame, toFrame)
			{
				this.stack = stack;
				OldTop = oldTop;
				stack.Resized += HandleParentResized;
				attached = true;
			}

			public FNStackAnimation(float duration, FNStackContainer stack, FNControl oldTop, FNControl control,
				FNAnimationFlags flags, FNAnimationBeginEnd end, Rectangle fromFrame, Rectangle toFrame) : base(duration, control, flags, end, fromFrame, toFrame)
			{
				this.stack = stack;
				OldTop = oldTop;
				stack.Resized += HandleParentResized;
				attached = true;
			}

			public FNControl OldTop
			{
				get;
				private set;
			}

			void HandleParentResized(object sender, EventArgs e)
			{
				toFrame = stack.GetControlFrame(control);
			}

			public override void End()
			{
				base.End();
				if (attached)
				{
					stack.Resized -= HandleParentResized;
					attached = false;
				}
			}
		}

		#endregion


		#region Properties ------------------------------------

		public FNControlList ControlStack
		{
			get { return stack; }
		}

		/// <summary>
		/// Last stack entry, or null when the stack is empty.
		/// </summary>
		public virtual FNControl Top
		{
			get
			{
				if (stack.Count == 0)
					return null;

				return stack[stack.Count - 1];
			}
		}

		public FNControl TitleBar
		{
			get { return titleBar; }
		}

		/// <summary>
		/// Reads the static defaults, not any instance's bar.
		/// </summary>
		public static int TitleBarHeight
		{
			get { return DefaultTitleBar != null ? DefaultTitleBar.Height : DefaultTitleBarHeight; }
		}

		public int Count
		{
			get { return stack.Count; }
		}

		/// <summary>
		/// This setter and the ones after it store the value and call SetNeedsRefresh, so the
		/// change shows on the next Refresh.
		/// </summary>
		public int LeftControlOffset
		{
			get { return leftControlOffset; }
			set
			{
				leftControlOffset = value;
				SetNeedsRefresh();
			}
		}

		public Point TitleOffsets
		{
			get { return titleOffsets; }
			set
			{
				titleOffsets = value;
				SetNeedsRefresh();
			}
		}

		public bool CapitalizeTitle
		{
			get { return capitalizeTitle; }
			set
			{
				capitalizeTitle = value;
				SetNeedsRefresh();
			}
		}

		public Point ControlOffsets
		{
			get { return controlOffsets; }
			set
			{
				controlOffsets = value;
				SetNeedsRefresh();
			}
		}

		/// <summary>
		/// Replaces the field only: the new button is not added to the bar or wired to
		/// HandleBackButtonTapped here, and it keeps any tooltip title it already has.
		/// </summary>
		public FNButton BackButton
		{
			get { return backButton; }
			set
			{
				backButton = value;
				if (string.IsNullOrEmpty(backButton.Tooltip.Title))
					backButton.Tooltip.Title = backButton.Title;
				SetNeedsRefresh();
			}
		}

		/// <summary>
		/// With no handler the back button always pops; with one, it pops unless the handler sets
		/// Cancel.
		/// </summary>
		void HandleBackButtonTapped(object sender, System.EventArgs e)
		{
			if (BackButtonTapped != null)
			{
				FNBackButtonTappedEventArgs ea = new FNBackButtonTappedEventArgs();
				BackButtonTapped(this, ea);
				if (!ea.Cancel)
					Pop();
			}
			else
				Pop();
		}

		void FirePushed()
		{
			// From is the screen beneath the new top, or null for a first screen.
			FNControl oldTop = stack.Count > 1 ? stack[stack.Count - 2] : null;
			Pushed?.Invoke(this, new FNStackEventArgs(oldTop, Top));
		}

		/// <summary>
		/// After handlers run, the popped screen is disposed if its ContainerInfo sets
		/// DisposeOnClose, so handlers must not keep it in that case.
		/// </summary>
		void FirePopped()
		{
			Popped?.Invoke(this, new FNStackEventArgs(poppedControl, Top));
			if (poppedControl != null && poppedControl.ContainerInfo != null && poppedControl.ContainerInfo.DisposeOnClose)
				poppedControl.Dispose();
		}

		#endregion


		#region UI voice command support ----------------------

		/// <summary>
		/// Puts the screen's left and right controls on the bar and records them for removal; their
		/// positions come from Refresh through GetTitleLabelFrame.
		/// </summary>
		void AddContainerControls(FNControl control)
		{
			if (control != null)
			{
				leftControls.Clear();
				foreach (FNControl leftControl in control.ContainerInfo.LeftControls)
				{
					titleBar.Add(leftControl);
					leftControls.Add(leftControl);
				}
				rightControls.Clear();
				foreach (FNControl rightControl in control.ContainerInfo.RightControls)
				{
					titleBar.Add(rightControl);
					rightControls.Add(rightControl);
				}
			}
			NumberTooltips(firstTooltip);
		}

		void RemoveContainerControls()
		{
			foreach (FNControl control in leftControls)
				titleBar.Remove(control);
			leftControls.Clear();
			foreach (FNControl control in rightControls)
				titleBar.Remove(control);
			rightControls.Clear();
		}

		/// <summary>
		/// Call after changing Top's left or right controls so the bar holds the current ones.
		/// </summary>
		public void UpdateContainerControls()
		{
			RemoveContainerControls();
			AddContainerControls(Top);
			SetNeedsRefresh();
		}

		/// <summary>
		/// Numbers the bar's items first, then continues into the top screen's own tooltips: from 1
		/// with a visible back button, one left and two right controls, the bar takes 1–4 and the
		/// screen starts at 5. Returns the total count.
		/// </summary>
		public override int NumberTooltips(int first = 1, FNTooltipPosition position = FNTooltipPosition.Default, FNTooltipDirection direction = FNTooltipDirection.Default)
		{
			firstTooltip = first;
			int next = first;
			if (Top != null)
			{
				next += NumberContainerControls(Top);
				next += Top.NumberTooltips(next, position, direction);
				RefreshTooltips();
			}
			this.numTooltips = next - first;
			FireTooltipsNumbered();
			return numTooltips;
		}

		/// <summary>
		/// Order: the back button if visible, then visible left controls in list order, then
		/// visible right controls from last to first; the last right control sits innermost, so
		/// numbers run left to right across the bar.
		/// </summary>
		int NumberContainerControls(FNControl control)
		{
			int next = firstTooltip;

			if (control != null)
			{
				if (backButton.Visible)
					backButton.Tooltip.Number = next++;

				foreach (FNControl leftControl in control.ContainerInfo.LeftControls)
				{
					if (!leftControl.Visible)
						continue;
					leftControl.Tooltip.Number = next++;
					// A missing tooltip title falls back to the button's title, or else the
					// control's Name.
					if (leftControl.ShowTooltip && string.IsNullOrEmpty(leftControl.Tooltip.Title))
					{
						FNButton button = leftControl as FNButton;
						leftControl.Tooltip.Title = (button != null && !string.IsNullOrEmpty(button.Title)) ? button.Title : leftControl.Name;
					}
					leftControl.Tooltip.Position = FNTooltipPosition.TopAfter;
				}

				for (int i = control.ContainerInfo.RightControls.Count - 1; i >= 0; --i)
				{
					FNControl rightControl = control.ContainerInfo.RightControls[i];
					if (!rightControl.Visible)
						continue;
					rightControl.Tooltip.Number = next++;
					if (rightControl.ShowTooltip && string.IsNullOrEmpty(rightControl.Tooltip.Title))
					{
						FNButton button = rightControl as FNButton;
						rightControl.Tooltip.Title = (button != null && !string.IsNullOrEmpty(button.Title)) ? button.Title : rightControl.Name;
					}
					rightControl.Tooltip.Position = FNTooltipPosition.TopBefore;
				}
			}

			return next - firstTooltip;
		}

		#endregion
	}


	/// <summary>
	/// Handlers set Cancel to stop the back button from popping.
	/// </summary>
	public class FNBackButtonTappedEventArgs : EventArgs
	{
		public bool Cancel;
	}

	/// <summary>
	/// For a push, From is the old top and To the pushed screen; for a pop, From is the removed
	/// screen and To the new top, or null when the stack is empty.
	/// </summary>
	public class FNStackEventArgs : EventArgs
	{
		public FNControl FromControl, ToControl;

		public FNStackEventArgs(FNControl fromControl, FNControl toControl)
		{
			FromControl = fromControl;
			ToControl = toControl;
		}
	}
}
