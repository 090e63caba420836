using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using OpenTK;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNControl : IDisposable
    {
		/// <summary>
		/// Event that is raised when this control is tapped.
		/// </summary>
		public event EventHandler Tapped;
		protected event EventHandler doubleTapped;
		public event EventHandler DoubleTapped
		{
		    add
		    {
                doubleTapped += value;
                // The timer exists only while there is at least one handler; its presence is what
                // makes single taps wait. DoubleClickTimeMs/1000 gives 0.5, since FNTimer takes
                // seconds.
                if (doubleTapped != null && doubleTapTimer == null) doubleTapTimer = new FNTimer(DoubleClickTimeMs / 1000, HandleDoubleTapTimer, false);
		    }
		    remove
		    {
		        // When the last handler is removed, the timer is stopped and dropped so taps fire
		        // immediately again.
		        doubleTapped -= value;
		        if (doubleTapped == null && doubleTapTimer != null)
		        {
		            doubleTapTimer.Stop();
		            doubleTapTimer = null;
		        }
		    }
		}
		
		protected event EventHandler longPressed;
		private readonly object LongPressEventLock = new object();

		public event EventHandler LongPressed
		{
		    add
		    {
                lock (LongPressEventLock)
                {
                    longPressed += value;
                    // The timer is created with the first handler and uses LongPressTimeout (1 s).
                    if (longPressed != null && longPressTimer == null) longPressTimer = new FNTimer(LongPressTimeout, HandleLongPressTimer, false);
                }   
		    }
		    remove
		    {
                lock (LongPressEventLock)
                {
                    longPressed -= value;
                    // When the last handler is removed, the timer is stopped and dropped, so touch
                    // down no longer starts it.
                    if (longPressed == null && longPressTimer != null)
                    {
                        longPressTimer.Stop();
                        longPressTimer = null;
                    }
                }   
        
		    }
		}

		/// <summary>
		/// Event that is raised when this control is about to be resized.
		/// </summary>
		public event EventHandler Resizing;
		/// <summary>
		/// Event that is raised when this control has been resized.
		/// </summary>
		public event EventHandler Resized;
		/// <summary>
		/// Event that is raised when this control is about to be moved.
		/// </summary>
		public event EventHandler Moving;
		/// <summary>
		/// Event that is raised when this control has been moved.
		/// </summary>
		public event EventHandler Moved;
		/// <summary>
		/// Event that is raised when this control's visibility has changed.
		/// </summary>
		public event EventHandler VisibleChanged;
		/// <summary>
		/// Event that is raised when this control's touching state has changed.
		/// </summary>
		public event EventHandler TouchingChanged;
		/// <summary>
		/// Event that is raised when this control's focused state has changed.
		/// </summary>
		public event EventHandler FocusChanged;
		/// <summary>
		/// Event that is raised when the canvas location of this control has changed.
		/// </summary>
		public event EventHandler CanvasLocationChanged;
		/// <summary>
		/// Event that is raised when touch input was received by this control.
		/// </summary>
		public event InputEventHandler TouchInput;
		/// <summary>
		/// Event handler that is raised when mouse input was received by this control.
		/// </summary>
		public event InputEventHandler MouseInput;
		/// <summary>
		/// Event handler that is raised when character input was received by this control.
		/// </summary>
		public event InputEventHandler CharInput;
		/// <summary>
		/// Event handler that is raised when key input was received by this control.
		/// </summary>
		public event InputEventHandler KeyInput;

		protected FNContainerInfo containerInfo = new FNContainerInfo();
		protected FNGestureRecognizerList recognizers = new FNGestureRecognizerList();

		/// <summary>
		/// The FNCanvas object in which this control is drawn.
		/// </summary>
		protected FNCanvas canvas;
		/// <summary>
		/// The parent of this control.
		/// </summary>
		protected FNControl parent;
		/// <summary>
		/// The child of this control that should have focus by default when this control receives focus.
		/// </summary>
		protected FNControl defaultFocusControl;
		protected float alpha = 1;
		protected bool canZoom = true;
		protected bool zoomEnabled = false;
		protected float zoom = 1;
		protected float minZoom = 0.1f;
		protected float maxZoom = 10;
		protected bool panning = false;
		protected Size pan = Size.Empty;
		/// <summary>
		/// Size of the pan that is in effect when the panning starts.
		/// </summary>
		protected Size startPan;
		/// <summary>
		/// Mouse location at which the panning starts.
		/// </summary>
		protected Point startLocation;
		protected Rectangle frame = Rectangle.Empty;
		/// <summary>
		/// The last calculated viewport.
		/// </summary>
		protected Rectangle lastViewPort = Rectangle.Empty;
		/// <summary>
		/// Clockwise rotation in degrees.
		/// </summary>
		protected float rotation = 0;
		/// <summary>
		/// list of child controls
		/// </summary>
		protected FNControlList controls;
		/// <summary>
		/// The rectangle that is drawn first as a background behind all child controls.
		/// </summary>
		protected FNRectangle background = null;
		/// <summary>
		/// The image that is drawn first (after the background rectangle) as a background behind all child controls.
		/// </summary>
		protected FNImage backgroundImage = null;
		protected bool touchEnabled = true;
		protected bool enabled = true;
		protected bool visible = true;
		protected bool touching = false;
		protected int tag = 0;
		/// <summary>
		/// Touch down point.
		/// </summary>
		protected Point touchDownPoint = Point.Empty;
		protected float touchDistance = 0;
		protected bool canFocus = false;
		protected FNInputType inputTypes = FNInputType.None;
		protected FNTimer doubleTapTimer;
		protected FNTimer longPressTimer;
		/// <summary>
		/// For use with LongPressed events.
		/// </summary>
		protected bool generateTapAfterLongPress;
		protected bool tapFired;
		protected bool ignoreTap;
		protected bool needsRefresh = true;
		protected bool dump = false;
		protected int sizeToFitMargin = 0;
		protected Point sizeToFitPoint = Point.Empty;
		/// <summary>
		/// Name of the control.
		/// </summary>
		protected string name = "";
		protected int id;


	    public FNVoiceCommandList VoiceCommands { get; } = new FNVoiceCommandList();

		/// <summary>
		/// Class that raises events needed to support automation.
		/// </summary>
        protected FNVirtualView virtualView; 
		/// <summary>
		/// Optional id provided by the developer as an alternative to the control's name for automation.
		/// </summary>
		protected string automationId;
		/// <summary>
		/// Indicates whether this control should use the clipping rectangle set by its parent.
		/// </summary>
		protected bool useParentClipping = false;
		/// <summary>
		/// Indicates whether this control is passing input events through to its children.
		/// </summary>
		protected bool passThrough = false;
		/// <summary>
		/// Tooltip component of this control, created on demand.
		/// </summary>
		protected FNTooltip tooltip;

		/// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		/// <param name="frame">Frame that specifies the location and bounds of this control.</param>
		/// <param name="cornerRadius">Corner radius to be set for the background.</param>
		/// <param name="topColor">Color at the top of the background.</param>
		/// <param name="bottomColor">Color at the bottom of the background.</param>
        public FNControl(FNCanvas canvas, string name, Rectangle frame, int cornerRadius, Color topColor, Color bottomColor)
        {
        	// Ids are unique across threads and never reused, because the counter only increments.
        	id = Interlocked.Increment(ref idCount);
        	// An empty or null name falls back to "ctrl" plus the id, so every control has a
        	// usable name.
        	this.name = string.IsNullOrEmpty(name) ? "ctrl" + id : name;
            if (canvas == null) throw new ArgumentNullException("FNControl: The canvas cannot be null.");
            this.canvas = canvas;
            controls = new FNControlList(this);
            // The background must exist before Frame is set, because the Frame setter leads to
            // SetNeedsRefresh, which touches the background.
            background = new FNRectangle(Rectangle.Empty, cornerRadius, topColor, bottomColor);
            // Canvas and controls are assigned first because the Frame setter reads Animating
            // (through canvas) and can walk Controls.
            Frame = frame;
            lock (controlsList) controlsList.Add(id, this);
			if (Canvas.AutomationEnabled) virtualView = new FNVirtualViewGroup(this);
        }
        /// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		/// <param name="frame">Frame that specifies the location and bounds of this control.</param>
		/// <param name="cornerRadius">Corner radius to be set for the background.</param>
		/// <param name="backgroundColor">Color to be set for the background.</param>
		public FNControl(FNCanvas canvas, string name, Rectangle frame, int cornerRadius, Color backgroundColor) : this (canvas, name, frame, cornerRadius, backgroundColor, backgroundColor)
        {
        }

		/// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		/// <param name="frame">Frame that specifies the location and bounds of this control.</param>
		/// <param name="topColor">Color at the top of the background.</param>
		/// <param name="bottomColor">Color at the bottom of the background.</param>
		public FNControl(FNCanvas canvas, string name, Rectangle frame, Color topColor, Color bottomColor) : this (canvas, name, frame, 0, topColor, bottomColor)
        {
        }

		/// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		/// <param name="frame">Frame that specifies the location and bounds of this control.</param>
		/// <param name="backgroundColor">Color to be set for the background.</param>
		public FNControl(FNCanvas canvas, string name, Rectangle frame, Color backgroundColor) : this (canvas, name, frame, 0, backgroundColor, backgroundColor)
        {
        }

		/// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		/// <param name="frame">Frame that specifies the location and bounds of this control.</param>
		public FNControl(FNCanvas canvas, string name, Rectangle frame) : this(canvas, name, frame, Color.Transparent)
        {
        }

		/// <summary>
		/// FNControl constructor.
		/// </summary>
		/// <param name="canvas">FNCanvas object in which this control is drawn.</param>
		/// <param name="name">Unique name to be assigned to this control.</param>
		public FNControl(FNCanvas canvas, string name) : this(canvas, name, Rectangle.Empty, Color.Transparent)
        {
        }

        ~FNControl()
        {
            Dispose(false);
        }
        
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit Dispose. The finalizer path skips
            // them and only clears references.
            if (disposing)
            {
                // Removing the registry entry keeps RecontextAll, InvalidateContextAll and
                // ReloadAll from reaching this control.
                lock (controlsList) controlsList.Remove(id);
                if (controls != null)
                {
                    // Children are removed from the list before being disposed, going backwards so
                    // the remaining indices stay valid. Each child's own Dispose then clears its
                    // subtree.
                    for (var ii = controls.Count-1; ii >= 0; ii--)
                    {
                        var child = controls[ii];
                        controls.RemoveAt(ii);
                        child.Dispose();
                    }
                }
                if (background != null) background.Dispose();
                if (backgroundImage != null) backgroundImage.Dispose();
                if (containerInfo != null) containerInfo.Dispose();
                if (recognizers != null) recognizers.Clear();
                if (longPressTimer != null)
                {
                    longPressTimer.Stop();
                    longPressTimer = null;
                }
                if (doubleTapTimer != null)
                {
                    doubleTapTimer.Stop();
                    doubleTapTimer = null;
                }
            }
        
            VirtualView?.Recycle();
            VirtualView = null;
        
            canvas = null;
            parent = null;
            controls = null;
            background = null;
            backgroundImage = null;
            containerInfo = null;
            defaultFocusControl = null;
            recognizers = null;
        }
        
		/// <summary>
		/// Cleans up the objects needed to support automation.
		/// </summary>
        protected void CleanupAutomationObjects()
        {
            VirtualView?.Recycle();
            VirtualView = null;
        }

		/// <summary>
		/// Recontexts all controls.
		/// </summary>
		public static void RecontextAll()
		{
			lock (controlsList)
			{
				FNLogger.Debug("FNControl.RecontextAll");
				// The values are copied to an array first because Recontext may create or dispose
				// controls, and those change controlsList. Changing a Dictionary while enumerating
				// it throws. The lock is reentrant on the same thread, so those calls do not
				// deadlock.
				var controls = new FNControl[controlsList.Values.Count];
				controlsList.Values.CopyTo(controls, 0);
				for (var ii = controls.Length-1; ii >= 0; ii--) controls[ii].Recontext();
			}
		}
		
		/// <summary>
		/// Invalidates the contexts of all controls.
		/// </summary>
		public static void InvalidateContextAll()
		{
			lock (controlsList)
			{
				FNLogger.Debug("FNControl.InvalidateContextAll");
				// Same copy-then-iterate pattern as RecontextAll, for the same reason.
				var controls = new FNControl[controlsList.Values.Count];
				controlsList.Values.CopyTo(controls, 0);
				for (var ii = controls.Length-1; ii >= 0; ii--) controls[ii].InvalidateContext();
			}
		}
		
		/// <summary>
		/// Forces all controls to reload.
		/// </summary>
		public static void ReloadAll()
		{
			lock (controlsList)
			{
				FNLogger.Debug("FNControl.ReloadAll");
				// Same copy-then-iterate pattern as RecontextAll.
				var controls = new FNControl[controlsList.Values.Count];
				controlsList.Values.CopyTo(controls, 0);
				for (var ii = controls.Length-1; ii >= 0; ii--) controls[ii].RefreshAll();
			}
		}
		
		/// <summary>
		/// To be overridden by derived classes to recontext objects after the OpenGL context has been recreated
		/// due to the app being reopened from a minimized state.
		/// </summary>
		protected virtual void Recontext()
		{
		}
		
		/// <summary>
		/// To be overridden by derived classes to invalidate objects after the OpenGL context has been recreated
		/// due to the app being reopened from a minimized state.
		/// </summary>
		protected virtual void InvalidateContext()
		{
		}
		
		/// <summary>
		/// To be overridden by derived classes to set the scissor rectangle for drawing.
		/// </summary>
		/// <param name="scissor">Rectangle that specifies the area to which drawing might extend.</param>
		public virtual void SetScissor(ref Rectangle scissor)
		{
			var y = scissor.Y;
			// OpenGL scissor coordinates start at the bottom-left, while control coordinates start
			// at the top-left. For a view 800 high, a scissor at Y=100 with height 200 becomes GL
			// y=500.
			if (canvas != null) y = canvas.Size.Height - scissor.Y - scissor.Height;
			GL.Scissor(scissor.X, y, scissor.Width, scissor.Height);
		}
		
		/// <summary>
		/// Adjusts the drawing state and corresponding graphics context value for the next draw operation.
		/// </summary>
		/// <param name="drawState">Drawing state information to be applied.</param>
		/// <param name="drawBackground">True to draw the background before returning.</param>
		/// <param name="useZoomPan">True to use the zoom and pan properties to adjust the drawing state.</param>
		public void SetDrawState(FNDrawState drawState, bool drawBackground = false, bool useZoomPan = true)
		{
			SetScissor(ref drawState.Scissor);
			
			var m = Matrix4.CreateTranslation(drawState.Location.X, drawState.Location.Y, 0);
			
			// apply rotation
			if (drawState.Rotation != 0.0f)
			{
				// Rotation is built from the inside out: OpenTK multiplies row vectors, so the
				// translation pushed onto the left runs first. A vertex is moved by minus half the
				// size, rotated, moved back and then placed at the draw location, so the control
				// turns about its own centre. For a 200x100 control that centre is (100,50).
				m = Matrix4.CreateTranslation(Width/2, Height/2, 0)*m;
				m = Matrix4.CreateRotationZ((float)Math.PI / 180.0f * drawState.Rotation)*m;
				m = Matrix4.CreateTranslation(-Width/2, -Height/2, 0)*m;
			}
			
			// draw the background
			if (drawBackground && background != null) background.Draw(m);
			
			// apply zoom
			if (useZoomPan && drawState.Zoom != 1.0f)
			{
				// Zoom is applied about the control's centre in the same inside-out order. At zoom
				// 2 a 200-wide control keeps its centre at x=100 and its edges move to -100 and
				// 300.
				m = Matrix4.CreateTranslation(Width/2, Height/2, 0)*m;
				m = Matrix4.Scale(drawState.Zoom, drawState.Zoom, 1.0f)*m;
				m = Matrix4.CreateTranslation(-Width/2, -Height/2, 0)*m;
			}
			
			// apply pan
			if (useZoomPan)
			{
				if (pan.Width != 0 || pan.Height != 0)
				{
					// Pan is the innermost transform, so it is in unzoomed units and is scaled by
					// the zoom afterwards. A pan of 10 at zoom 2 shifts the drawing by 20 pixels
					// on screen.
					m = Matrix4.CreateTranslation(pan.Width, pan.Height, 0)*m;
				}
			}
			
			// set the canvas model view matrix
			canvas.ModelViewMatrix = m;
			
			// dump the draw state
            if (dump) Console.WriteLine("SetDrawState: Frame = {0}  {1}", Frame, drawState);
		}
		
		/// <summary>
		/// To be called by a parent control prior to calling its Draw method.
		/// </summary>
		/// <param name="parentState">Drawing state information from the parent.</param>
		/// <returns>Drawing state information for use by the control.</returns>
		public virtual FNDrawState DrawBegin(FNDrawState parentState)
		{
			var r = new Rectangle(parentState.Location.X+X, parentState.Location.Y+Y, Width, Height);
			if (!lastViewPort.Equals(r))
			{
				lastViewPort = r;
				// Raised only when the absolute rectangle on the canvas actually changes, not on
				// every frame.
				CanvasLocationChanged?.Invoke(this, EventArgs.Empty);
			}
		
			var drawState = new FNDrawState(this, parentState, useParentClipping);
			if (drawState.IsValid) SetDrawState(drawState, true);
			return drawState;
		}

		/// <summary>
		/// This method is called after calling the Draw method.
		/// </summary>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawEnd(FNDrawState drawState)
		{
		}

		/// <summary>
		/// Draws any background images associated with the control.  To be overridden bv derived classes.
		/// </summary>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawBackground(FNDrawState drawState)
		{
			if (backgroundImage != null)
			{
				DrawControl(backgroundImage, drawState);
				// DrawControl sets the canvas matrix for the image, so this control's matrix is
				// put back afterwards.
				SetDrawState(drawState);
			}
		}

		/// <summary>
		/// Draws under and between any child controls.  To be overridden bv derived classes.
		/// </summary>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawUnder(FNDrawState drawState)
		{
		}
		
		/// <summary>
		/// Draws over any child controls.  To be overridden bv derived classes.
		/// </summary>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawOver(FNDrawState drawState)
		{
		}

		/// <summary>
		/// Draws any child controls.  To be overridden bv derived classes.
		/// </summary>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawControls(FNDrawState drawState)
		{
			if (controls != null)
			{
				foreach (var control in controls)
				{
					DrawControl(control, drawState);
				}
			}
		}
		
		/// <summary>
		/// Draws a control.
		/// </summary>
		/// <param name="control">Control to be drawn.</param>
		/// <param name="drawState">Drawing state information.</param>
		public virtual void DrawControl(FNControl control, FNDrawState drawState)
		{
			if (control.Visible)
			{
				// Validity is checked after every stage because any stage can invalidate the draw
				// state. Later stages are then skipped for this child.
				var childState = control.DrawBegin(drawState);
				if (!childState.IsValid) return;
				
				control.DrawBackground(childState);
				if (!childState.IsValid) return;
				
				control.DrawUnder(childState);
				if (!childState.IsValid) return;
				
				control.DrawControls(childState);
				if (!childState.IsValid) return;
				
				// DrawOver runs with location and rotation applied but without zoom and pan, so
				// overlays stay fixed while the content is zoomed.
				control.SetDrawState(childState, useZoomPan:false);
				control.DrawOver(childState);
				if (!childState.IsValid) return;
				
				control.DrawEnd(childState);
			}
		}

		/// <summary>
		/// Control id assigned when the control is created.
		/// </summary>
		public virtual int Id
		{
			get { return id; }
		}

		/// <summary>
		/// Name assigned to this control.
		/// </summary>
		public virtual string Name
		{
			get { return name; }
			set
			{
                // Null and unchanged names are ignored. The background image's name follows the
                // control's name.
                if (value != name && value != null)
                {
                    name = value;
                    if (backgroundImage != null) backgroundImage.name = name + "Background";
                    VirtualView?.RaiseNameChange();
                }
			}
		}

		/// <summary>
		/// FNCanvas object in which this control is drawn.
		/// </summary>
		public virtual FNCanvas Canvas
		{
			get { return canvas; }
			set
			{
				canvas = value;
				// The new canvas is passed down recursively to every descendant.
				foreach (FNControl control in controls) control.Canvas = canvas;
			}
		}

		/// <summary>
		/// List of child controls.
		/// </summary>
		public virtual FNControlList Controls
		{
			get { return controls; }
		}
		
		/// <summary>
		/// Corner radius of the background.
		/// </summary>
		public virtual int CornerRadius
		{
			get { return background.CornerRadius; }
			set { background.CornerRadius = value; SetNeedsRefresh(); }
		}

		/// <summary>
		/// Corner radius of the top-left corner of the background.
		/// </summary>
        public virtual int TopLeftCornerRadius
        {
            get { return background.TopLeftCornerRadius; }
            set { background.TopLeftCornerRadius = value; }
        }

		/// <summary>
		/// Corner radius of the top-right corner of the background.
		/// </summary>
        public virtual int TopRightCornerRadius
        {
            get { return background.TopRightCornerRadius; }
            set { background.TopRightCornerRadius = value; }
        }

		/// <summary>
		/// Corner radius of the bottom-right corner of the background.
		/// </summary>
        public virtual int BottomRightCornerRadius
        {
            get { return background.BottomRightCornerRadius; }
            set { background.BottomRightCornerRadius = value; }
        }

		/// <summary>
		/// Corner radius of the bottom-left corner of the background.
		/// </summary>
        public virtual int BottomLeftCornerRadius
        {
            get { return background.BottomLeftCornerRadius; }
            set { background.BottomLeftCornerRadius = value; }
        }

		/// <summary>
		/// Sets the corner radii for each corner of the background.
		/// </summary>
		/// <param name="topLeftCornerRadius">Corner radius of the top-left corner of the background.</param>
		/// <param name="topRightCornerRadius">Corner radius of the top-right corner of the background.</param>
		/// <param name="bottomRightCornerRadius">Corner radius of the bottom-right corner of the background.</param>
		/// <param name="bottomLeftCornerRadius">Corner radius of the bottom-left corner of the background.</param>
        public virtual void SetCornerRadii(int topLeftCornerRadius, int topRightCornerRadius,
            int bottomRightCornerRadius, int bottomLeftCornerRadius)
        {
            background.SetCornerRadii(topLeftCornerRadius, topRightCornerRadius,
                bottomRightCornerRadius, bottomLeftCornerRadius);
            SetNeedsRefresh();
        }

		/// <summary>
		/// Color at the top of the background.
		/// </summary>
		public virtual Color TopColor
		{
			get { return background.TopColor; }
			set { if (value != background.TopColor) { background.TopColor = value; SetNeedsRefresh(); } }
		}
		
		/// <summary>
		/// Color at the bottom of the background.
		/// </summary>
		public virtual Color BottomColor
		{
			get { return background.BottomColor; }
			set { if (value != background.BottomColor) { background.BottomColor = value; SetNeedsRefresh(); } }
		}
		
		/// <summary>
		/// Color of the background.
		/// </summary>
		public virtual Color BackgroundColor
		{
			get { return background.Color; }
			set { if (value != background.Color) { background.Color = value; SetNeedsRefresh(); } }
		}

		/// <summary>
		/// FNRectangle object that is drawn in the background.
		/// </summary>
		public virtual FNRectangle BackgroundRectangle
		{
			get { return background; }
		}

		/// <summary>
		/// FNBitmap image that is drawn in the background.
		/// </summary>
		public virtual FNBitmap BackgroundImage
		{
			get { return backgroundImage == null ? null : backgroundImage.Image; }
			set
			{
				if (value != BackgroundImage)
				{
					if (value != null)
					{
						if (backgroundImage == null)
						{
							// A new background image copies the current rotation so it matches the
							// control.
							backgroundImage = new FNImage(canvas, name+"Background", value, false);
							backgroundImage.Rotation = rotation;
						}
						else
						{
							backgroundImage.Image = value;
						}
					}
					else
					{
						backgroundImage.Dispose();
						backgroundImage = null;
					}
					SetNeedsRefresh();
				}
			}
		}

		/// <summary>
		/// FNImage control that is drawn in the background.
		/// </summary>
		public virtual FNImage BackgroundImageControl
		{
			get { return backgroundImage; }
		}
		
		/// <summary>
		/// Container information for this control.
		/// </summary>
		public virtual FNContainerInfo ContainerInfo
		{
			get { return containerInfo; }
		}

		/// <summary>
		/// Alpha value to apply to all drawing of this control, where 0.0 is transparent and 1.0 is opaque.
		/// </summary>
		public virtual float Alpha
		{
			get { return alpha; }
			set
			{
                // Alpha is clamped to the range 0 to 1.
                var newAlpha = (value < 0.0f) ? 0.0f : (value > 1.0f) ? 1.0f : value;
                if (newAlpha != alpha) alpha = newAlpha;
			}
		}
		
		/// <summary>
		/// Flag that indicates whether zooming and panning is enabled for this control.
		/// </summary>
		public virtual bool ZoomEnabled
		{
			get { return zoomEnabled; }
			set { zoomEnabled = value; }
		}
		
		/// <summary>
		/// Flag that indicates whether zooming is currently allowed for this control.
		/// </summary>
		public virtual bool CanZoom
		{
			get { return canZoom; }
			set { canZoom = value; }
		}
		
		/// <summary>
		/// Minimum zoom level that is allowed for this control.
		/// </summary>
		public virtual float MinZoom
		{
			get { return minZoom; }
			set { minZoom = value; }
		}
		
		/// <summary>
		/// Maximum zoom level that is allowed for this control.
		/// </summary>
		public virtual float MaxZoom
		{
			get { return maxZoom; }
			set { maxZoom = value; }
		}
		
		/// <summary>
		/// Zoom level currently in effect for this control.  1.0 = no zoom.  All controls
		/// nested within this control are zoomed as well.
		/// </summary>
		public virtual float Zoom
		{
			get { return zoom; }
			set
			{
				if (CanZoom)
				{
					var newValue = value;
					if (newValue < minZoom) newValue = minZoom;
					else if (newValue > maxZoom) newValue = maxZoom;
					if (newValue != zoom)
					{
						// The ratio must be taken before zoom is overwritten.
						var ratio = newValue/zoom;
						zoom = newValue;
						canvas.IsDirty = true;
						// prevent invalid pan from exposing blank areas around the edge
						if (!IsValidPan(pan)) Pan = new Size((int)(pan.Width*ratio), (int)(pan.Height*ratio));
					}
				}
			}
		}
		
		/// <summary>
		/// Pan amount (in pixels) to shift the "camera" for this control if zooming is enabled for this control.
		/// This can be used with the Zoom property to pan to a control that doesn't currently fit within the area
		/// enclosed by this control.
		/// </summary>
		public virtual Size Pan
		{
			get { return pan; }
			set
			{
				var newValue = value;
				var maxPan = MaxPan;
				// Each axis is clamped to ±MaxPan. An axis with no room to pan is forced to 0.
				if (maxPan.Width == 0) newValue.Width = 0;
				else if (newValue.Width < -maxPan.Width) newValue.Width = -maxPan.Width;
				else if (newValue.Width > maxPan.Width) newValue.Width = maxPan.Width;
				if (maxPan.Height == 0) newValue.Height = 0;
				else if (newValue.Height < -maxPan.Height) newValue.Height = -maxPan.Height;
				else if (newValue.Height > maxPan.Height) newValue.Height = maxPan.Height;
				if (newValue != pan) { pan = newValue; if (canvas != null) canvas.IsDirty = true; }
			}
		}
		
		/// <summary>
		/// Maximum pan value (in both dimensions).  This is determined by the zoom now in effect.
		/// </summary>
		public virtual Size MaxPan
		{
			get
			{
				// Pan is allowed only when zoomed in: the limit is half of what the zoom hides. A
				// width of 400 at zoom 2 gives -(200-400)/2 = 100. At zoom 0.5 the result is -200,
				// which is clamped to 0.
				return new Size((int)Math.Max(Math.Round(-(Width/Zoom-Width)/2), 0),
					(int)Math.Max(Math.Round(-(Height/Zoom-Height)/2), 0));
			}
		}
		
		/// <summary>
		/// Flag that indicates whether pan values greater than zero are currently allowed for this control.
		/// </summary>
		public virtual bool CanPan
		{
			get { return zoomEnabled && MaxPan != Size.Empty; }
		}
		
		/// <summary>
		/// Clockwise rotation in degrees to be applied to this control and the backgound image
		/// (other controls are not rotated).
		/// </summary>
		public virtual float Rotation
		{
			get { return rotation; }
			set
			{
				if (value != rotation)
				{
					rotation = value;
					if (backgroundImage != null) backgroundImage.Rotation = rotation;
					SetNeedsRefresh();
				}
			}
		}
		
		/// <summary>
		/// Specifies the location and bounds of this control relative to its parent.
		/// </summary>
		public virtual Rectangle Frame
		{
			get { return frame; }
			set
			{
				var newFrame = value;
				// Negative sizes are clamped to 0.
				if (newFrame.Width < 0) newFrame.Width = 0;
				if (newFrame.Height < 0) newFrame.Height = 0;
				
				// Before* handlers see the old frame and After* handlers see the new one. Move
				// events run before resize events.
				var moved = (newFrame.X != frame.X || newFrame.Y != frame.Y);
				var resized = (newFrame.Width != frame.Width || newFrame.Height != frame.Height);
				if (moved) BeforeMove();
				if (resized) BeforeResize();
				frame = newFrame;
				if (moved) AfterMove();
				if (resized) AfterResize();

				// Automation layout is not recalculated while the control is animating, to avoid a
				// notification on every animation step.
				if ((moved || resized) && !Animating) RecalculateAllDescendantVirtualViews();
			}
		}
        
        /// <summary>
        /// Location of the control relative to its parent.
        /// </summary>
        public virtual Point Location
        {
            get { return frame.Location; }
            set { Frame = new Rectangle(value, frame.Size); }
        }
        
        /// <summary>
        /// Size of the control.
        /// </summary>
        public virtual Size Size
        {
            get { return frame.Size; }
            set { Frame = new Rectangle(frame.Location, value); }
        }
        
        /// <summary>
        /// Pixel location relative to the parent's left edge.
        /// </summary>
        public virtual int X
		{
			get { return frame.X; }
			set { Frame = new Rectangle(value, frame.Y, frame.Width, frame.Height); }
		}

		/// <summary>
		/// Pixel location relative to the parent's top edge.
		/// </summary>
		public virtual int Y
		{
			get { return frame.Y; }
			set { Frame = new Rectangle(frame.X, value, frame.Width, frame.Height); }
		}

		/// <summary>
		/// Width of this control.
		/// </summary>
		public virtual int Width
		{
			get { return frame.Width; }
			set { Frame = new Rectangle(frame.X, frame.Y, value, frame.Height); }
		}

		/// <summary>
		/// Height of this control.
		/// </summary>
		public virtual int Height
		{
			get { return frame.Height; }
			set { Frame = new Rectangle(frame.X, frame.Y, frame.Width, value); }
		}

		/// <summary>
		/// Pixel location of this control's right edge.
		/// </summary>
        public virtual int Right
        {
            get { return frame.X + frame.Width; }
        }

		/// <summary>
		/// Pixel location of this control's bottom edge.
		/// </summary>
        public virtual int Bottom
        {
            get { return frame.Y + frame.Height; }
        }

		/// <summary>
		/// Pixel location of this control's center point.
		/// </summary>
		public virtual Point Center
        {
            get { return new Point(frame.X + frame.Width/2, frame.Y + frame.Height/2); }
            set { Location = new Point(value.X - frame.Width/2, value.Y - frame.Height/2); }
        }
        
		/// <summary>
		/// Indicates whether this control is in size-to-fit mode.
		/// </summary>
		public bool IsSizeToFit
		{
			get { return sizeToFitMargin != 0 || !sizeToFitPoint.Equals(Point.Empty); }
		}

		/// <summary>
		/// Sets this control in size-to-fit mode, causing its size to be automatically adjusted so that it just
		/// fits around its children along with the specified margin.  Note that if true is passed for resizeToFit
		/// in methods that add items to lists, this is equivalent to calling this function after the item is added.
		/// </summary>
		/// <param name="margin">Number of pixels to allow between the edges of the children and the edges of this control.</param>
		public virtual void SizeToFit(int margin = 0)
		{
			// Example with margin 0 on a first call: one child at (-20,10) sized 40x30 gives min
			// (-20,0) and max (20,40). The child moves to (0,10) and the control becomes 40x40.
			// Because min and max start at 0, the origin is always included in the fitted area.
			if (margin < 0) margin = 0;
			var oldMargin = sizeToFitMargin;
			
			var minPoint = Point.Empty;
			var maxPoint = Point.Empty;
			foreach (FNControl control in controls)
			{
				// The background image control is left out of both the bounds calculation and the
				// move.
				if (control != BackgroundImageControl)
				{
					if (control.X < minPoint.X) minPoint.X = control.X;
					if (control.Y < minPoint.Y) minPoint.Y = control.Y;
					if (control.Right > maxPoint.X) maxPoint.X = control.Right;
					if (control.Bottom > maxPoint.Y) maxPoint.Y = control.Bottom;
				}
			}
			
			foreach (FNControl control in controls)
			{
				if (control != BackgroundImageControl)
					control.Location = new Point(control.X-minPoint.X-oldMargin+margin, control.Y-minPoint.Y-oldMargin+margin);
			}
			
			Size = new Size(maxPoint.X-minPoint.X-oldMargin+margin*2, maxPoint.Y-minPoint.Y-oldMargin+margin*2);
			// The minimum point and margin are stored so that Add, Insert and Remove can fit again
			// with the same margin.
			sizeToFitPoint = minPoint;
			sizeToFitMargin = margin;
		}

        /// <summary>
        /// Could be anything, but is typically used when the control is contained within a larger containing object.
        /// </summary>
        public virtual int Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Determines whether this control is currently visible on the screen.
        /// </summary>
        public virtual bool Visible
        {
            get { return visible; }
            set
            {
                if (value != visible)
                {
                    // The refresh request is made while the control is still visible, because
                    // SetNeedsRefresh only dirties the canvas when the walk up through visible
                    // ancestors succeeds. Once hidden, the request would no longer dirty the
                    // canvas and the old image would stay on screen.
                    if (visible) SetNeedsRefresh();
                    visible = value;
                    if (!visible) Touching = false;
                    if (visible) SetNeedsRefresh();
                    VirtualView?.RaiseVisibilityChange();
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

		/// <summary>
		/// Determines whether this control is currently enabled for user input.
		/// </summary>
		public virtual bool Enabled
		{
			get { return enabled; }
			set
			{
				if (value != enabled)
				{
					enabled = value;
					if (!enabled)
					{
						Touching = false;
						// A disabled control cannot keep focus.
						if (HasFocus) HasFocus = false;
					}
					// Enabling or disabling cascades to every descendant. Re-enabling a parent
					// therefore also re-enables children that were disabled on their own.
					foreach (FNControl control in controls) control.Enabled = enabled;
					SetNeedsRefresh();
					VirtualView?.RaiseEnabledChange();
				}
			}
		}
		
		/// <summary>
		/// Determines whether this control is currently enabled for touch and mouse input.
		/// </summary>
		public virtual bool TouchEnabled
		{
			get { return touchEnabled; }
			set
			{
				if (value != touchEnabled)
				{
					touchEnabled = value;
					if (!touchEnabled) Touching = false;
					SetNeedsRefresh();
				}
			}
		}

		/// <summary>
		/// Determines whether this control is currently being touched by the user.
		/// </summary>
		public virtual bool Touching
		{
			get { return touching; }
			set
			{
				var changed = (touching != value);
				touching = value;
				if (touching)
				{
					// Setting Touching to true requires a non-null canvas. Only one control is
					// recorded as the canvas's TouchControl at a time.
					canvas.TouchControl = this;
				}
				else if (canvas != null && canvas.TouchControl == this)
				{
					canvas.TouchControl = null;
					// Releasing the touch also cancels a pending long press.
					if (longPressTimer != null) longPressTimer.Stop();
				}
				if (changed)
				{
					TouchingChanged?.Invoke(this, EventArgs.Empty);
                    VirtualView?.PressedChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether this control is allowed to have focus.
		/// </summary>
		public virtual bool CanFocus
		{
			// A disabled control never reports CanFocus, whatever canFocus holds.
			get { return canFocus && enabled; }
			set
			{
				canFocus = value;
				if (!canFocus && HasFocus) HasFocus = false;
			}
		}

		/// <summary>
		/// Indicates whether this control currently has focus.
		/// </summary>
		public virtual bool HasFocus
		{
			get
			{
				if (canvas == null) return false;
				return canvas.FocusControl == this;
			}
			set
			{
                if (value != HasFocus)
                {
                    if (CanFocus)
                    {
                        if (canvas != null)
                        {
                            if (value) canvas.FocusControl = this;
                            else if (HasFocus) canvas.FocusControl = null;
                        }
                        
                        SetNeedsRefresh();
                    }
                    else if (defaultFocusControl != null)
                    {
                        defaultFocusControl.HasFocus = value;
                        if (canvas != null) canvas.SetFocusControlForEditing(value);
                    }
                    else if (canvas != null)
                    {
                        canvas.FocusControl = null;
                    }
                }
			}
		}
		
		/// <summary>
		/// Raises the FocusChanged event.  To be called by derived classes if they change their focus without
		/// using this class's HasFocus property.
		/// </summary>
		public void FireFocusChanged()
		{
            FocusChanged?.Invoke(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Optional child control to which focus should be passed when this control receives focus.
		/// </summary>
		public FNControl DefaultFocusControl
		{
			get { return defaultFocusControl; }
			set { defaultFocusControl = value; }
		}
		
		/// <summary>
		/// Sets the default focus control to the first visible and enabled control in the specified list.
		/// </summary>
		public void SetDefaultFocusControl(FNControl[] controls)
		{
			if (controls != null)
			{
				for (var ii = 0; ii < controls.Length; ii++)
				{
					if (controls[ii] != null && controls[ii].Visible && controls[ii].Enabled)
					{
						DefaultFocusControl = controls[ii];
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Sets the default focus control to the first visible and enabled control in the specified list.
		/// </summary>
		public void SetDefaultFocusControl(FNControlList controls)
		{
			SetDefaultFocusControl(controls.ToArray());
		}
		
		/// <summary>
		/// Indicates what types of user input can be used with this control.
		/// </summary>
		public virtual FNInputType InputTypes
		{
			get { return inputTypes; }
			set { if (value != inputTypes) { inputTypes = value; SetNeedsRefresh(); } }
		}

		/// <summary>
		/// Indicates whether this control is currently being animated.
		/// </summary>
		public virtual bool Animating
		{
			get { return canvas != null && canvas.IsControlBeingAnimated(this); }
		}
		
		/// <summary>
		/// Tasks to be performed before this control is resized.  To be called by the Frame property.
		/// </summary>
		public virtual void BeforeResize()
		{
		    Resizing?.Invoke(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Tasks to be performed after this control is resized.  To be called by the Frame property.
		/// </summary>
		public virtual void AfterResize()
		{
			SetNeedsRefresh();
			Resized?.Invoke(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Tasks to be performed before this control is moved.  To be called by the Frame property.
		/// </summary>
		public virtual void BeforeMove()
		{
		    Moving?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Tasks to be performed after this control is moved.  To be called by the Frame property.
		/// </summary>
		public virtual void AfterMove()
		{
			if (canvas != null) canvas.IsDirty = true;
			if (tooltip != null) tooltip.Refresh(false);
		    Moved?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Refreshes the display content of the control.  To be overridden by derived classes.
		/// </summary>
		/// <param name="force">True if the refresh should be performed even if the control doesn't
		/// think it is necessary to refresh.</param>
		public virtual void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
                // background rectangle
                if (background != null)
                {
                    // The background always covers the control from its own origin, at the
                    // control's current size.
                    background.Frame = new Rectangle(Point.Empty, Size);
                    background.Refresh(force);
                }
                
				// background image
				if (backgroundImage != null)
				{
					backgroundImage.Size = Size;
					// An image without insets is filled to the control. An inset image is kept at
					// zoom 1 instead.
					if (backgroundImage.Insets.IsEmpty) backgroundImage.Fill(); else backgroundImage.Zoom = 1.0f;
					backgroundImage.Refresh(force);
				}

				refreshCount++;
				needsRefresh = false;
				RefreshTooltips();
			}
		}
		
		/// <summary>
		/// Refreshes the display content of the control and all of its descendant controls.  To be called when
		/// the entire screen is being updated.
		/// </summary>
		/// <param name="force">True if the refresh should be performed even if the control doesn't
		/// think it is necessary to refresh.</param>
		public virtual void RefreshAll(bool force = false)
		{
			// Hidden controls and their subtrees are skipped unless force is set.
			if (controls != null && (visible || force))
			{
				// refresh this control
				Refresh(force);

				// refresh all child controls
				foreach (FNControl control in controls)
				{
					control.RefreshAll(force);
				}
                
                // special background controls
                if (background != null) background.Refresh(force);
                if (backgroundImage != null) backgroundImage.Refresh(force);
                
				// refresh any controls in left and right lists
				foreach (FNControl control in containerInfo.LeftControls) control.RefreshAll(force);
				foreach (FNControl control in containerInfo.RightControls) control.RefreshAll(force);
			}
		}
		
		/// <summary>
		/// Called to indicate that at least some portion of the control has changed and must be refreshed.
		/// </summary>
		public virtual void SetNeedsRefresh()
		{
            needsRefresh = true;
            if (background != null) background.SetNeedsRefresh();
            if (backgroundImage != null) backgroundImage.SetNeedsRefresh();
			// Only controls that have a parent can dirty the canvas here. The walk stops at the
			// root control, at the first hidden ancestor, or when it runs out of parents. The
			// canvas is marked dirty only when the control where the walk stopped is visible, so
			// changes in hidden or detached subtrees do not trigger a redraw.
			if (canvas != null && Parent != null)
			{
				// find the highest visible ancestor
				var parent = this;
				while (parent != null && parent != canvas.RootControl && parent.Visible) parent = parent.Parent;
				if (parent != null && parent.Visible) canvas.IsDirty = true;
			}
			setNeedsRefreshCount++;
		}

        /// <summary>
        /// Gets the total number of controls that have been created and not disposed.
        /// </summary>
        public static int IdCount
        {
            get { return idCount; }
        }
        
        /// <summary>
        /// Gets the number of times a refresh has been performed across all controls.
        /// </summary>
        public static int RefreshCount
        {
            get { return refreshCount; }
        }

        /// <summary>
        /// Gets the number of times SetNeedsRefresh has been called across all controls.
        /// </summary>
        public static int SetNeedsRefreshCount
        {
            get { return setNeedsRefreshCount; }
        }
        
		/// <summary>
		/// Reference to the parent of this control.  A given control can only have one
		/// immediate parent.
		/// </summary>
		public virtual FNControl Parent
		{
			get { return parent; }
			set
			{
				parent = value;
				// The automation view is re-parented only when a parent is set, not when the
				// parent is cleared.
				if (virtualView != null && parent != null) virtualView.UpdateParent(parent);
			}
		}

		/// <summary>
		/// Adds a child control to this control.
		/// </summary>
		/// <param name="control">Child control to be added.</param>
		public virtual void Add(FNControl control)
		{
			if (controls != null)
			{
				controls.Add(control);
				// A new child lying left of or above the stored minimum extends that minimum. The
				// child is shifted into the margin before the whole control is fitted again.
				if (IsSizeToFit)
				{
					if (control != BackgroundImageControl)
					{
						if (control.X < sizeToFitPoint.X) sizeToFitPoint.X = control.X;
						if (control.Y < sizeToFitPoint.Y) sizeToFitPoint.Y = control.Y;
						control.Location = new Point(control.X-sizeToFitPoint.X+sizeToFitMargin, control.Y-sizeToFitPoint.Y+sizeToFitMargin);
					}
					SizeToFit(sizeToFitMargin);
				}
				// The automation child is appended at the end (-1), matching the list order.
				if (virtualView != null && virtualView.IsViewGroup) ((FNVirtualViewGroup)virtualView).AddChild(control, -1);
			}
		}
		
		/// <summary>
		/// Inserts a child control at the specified index.
		/// </summary>
		public virtual void Insert(int index, FNControl control)
		{
		    controls.Insert(index, control);
			if (IsSizeToFit)
			{
				if (control != BackgroundImageControl)
				{
					if (control.X < sizeToFitPoint.X) sizeToFitPoint.X = control.X;
					if (control.Y < sizeToFitPoint.Y) sizeToFitPoint.Y = control.Y;
					control.Location = new Point(control.X-sizeToFitPoint.X+sizeToFitMargin, control.Y-sizeToFitPoint.Y+sizeToFitMargin);
				}
				SizeToFit(sizeToFitMargin);
			}
			if (VirtualView != null && VirtualView.IsViewGroup) ((FNVirtualViewGroup)virtualView).AddChild(control, index);
		}

		/// <summary>
		/// Removes the specified child control from this control.
		/// </summary>
		/// <param name="control">Child control to be removed.</param>
		/// <returns>True if the control was removed or there is no list of child controls.</returns>
		public virtual bool Remove(FNControl control)
		{
            if (VirtualView != null && VirtualView.IsViewGroup && control != null)
                ((FNVirtualViewGroup) VirtualView).RemoveChild(control);

		    // Returns true when there is no child list, even though nothing was removed. The
		    // automation child is detached before the list changes.
		    var value = (controls == null || controls.Remove(control));
		    if (IsSizeToFit) SizeToFit(sizeToFitMargin);
		    return value;
		}

		/// <summary>
		/// Tests whether the specified child control is contained in this control.
		/// </summary>
		/// <param name="control">Potential child control.</param>
		/// <returns>True if the specified control is contained in this control.</returns>
		public virtual bool Contains(FNControl control)
		{
			if (controls != null)
			{
				foreach (FNControl c in controls)
				{
					if (c == control || c.Contains(control)) return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Tests whether the specified location is contained in this control.
		/// </summary>
		/// <param name="location">Location to be tested.</param>
		/// <param name="ignore">Optional child control to ignore during the test.</param>
		/// <returns>The control object that contains the specified location, or null if none was found.</returns>
		public virtual FNControl HitTest(Point location, FNControl ignore = null)
		{
			if (Visible && TouchEnabled && Frame.Contains(location) && controls != null)
			{
				var ptTest = new Point(location.X-Frame.X, location.Y-Frame.Y);
				// Children are tested from last to first because later children are drawn over
				// earlier ones. The topmost hit wins, and this control is returned when no child
				// is hit. The child receives the point relative to this control's frame.
				for (var ii = controls.Count-1; ii >= 0; ii--)
				{
					if (controls[ii] != ignore)
					{
						var c = controls[ii].HitTest(ptTest);
						if (c != null)
						{
							location.X = ptTest.X;
							location.Y = ptTest.Y;
							return c;
						}
					}
				}
				return this;
			}
			return null;
		}

		/// <summary>
		/// Performs a tap action.
		/// </summary>
		public virtual void Tap()
		{
			// tapFired is cleared before the call so a programmatic tap always raises Tapped. It
			// is cleared again after the call so it does not block the next touch tap.
			tapFired = false;
			FireTapped();
            tapFired = false;
		}

		/// <summary>
		/// Raises the Tapped event as necessary.
		/// </summary>
		protected virtual void FireTapped()
		{
			// tapFired makes Tapped fire at most once per touch. It is reset on every touch Down.
			if (!tapFired)
			{
				tapFired = true;
				if (Tapped != null) Tapped(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Performs a double-tap action.
		/// </summary>
		public virtual void DoubleTap()
		{
            doubleTapped?.Invoke(this, EventArgs.Empty);
		}

        private void HandleDoubleTapTimer(object sender, EventArgs e)
        {
            if (doubleTapTimer != null)
            {
                doubleTapTimer.Stop();
                FireTapped();
            }
        }
		
		/// <summary>
		/// Performs a long-press action.
		/// </summary>
		public virtual void LongPress()
		{
			if (longPressed != null)
			{
				// Marking the tap as already fired stops the Up that follows the long press from
				// also raising Tapped. The exception is when GenerateTapAfterLongPress is set.
				if (!generateTapAfterLongPress) tapFired = true;
				longPressed(this, EventArgs.Empty);
			}
		}
		
        private void HandleLongPressTimer(object sender, EventArgs e)
        {
            if (longPressTimer != null)
            {
                longPressTimer.Stop();
                // The long press only counts if the finger has stayed within
                // DefaultMaxTouchDistance of the down point. Otherwise it is treated as a drag.
                if (touchDistance < DefaultMaxTouchDistance) LongPress();
            }
        }
        
		/// <summary>
		/// Indicates whether a Tapped event should be raised following a long-press.
		/// </summary>
		public bool GenerateTapAfterLongPress
		{
			get { return generateTapAfterLongPress; }
			set { generateTapAfterLongPress = value; }
		}
		
		/// <summary>
		/// List of UI gesture recognizers that are to be notified when this control receives touch input.
		/// </summary>
		public FNGestureRecognizerList Recognizers
		{
			get { return recognizers; }
		}
		
		/// <summary>
		/// Handles touch input.  To be overridden by derived classes.
		/// </summary>
		/// <param name="input">Touch input information.</param>
		public virtual void HandleTouchInput(FNTouchInput input)
		{
			if (PassThrough) return;
			
			if (TouchEnabled) FireTouchInput(input);
			
			switch (input.Action)
			{
			case FNInputAction.Down:
				tapFired = false;
				touchDownPoint = input.Location;
				touchDistance = 0;
				if (TouchEnabled)
				{
					Touching = true;
                    if (longPressTimer != null) longPressTimer.Start();
					if (CanFocus)
					{
						HasFocus = true;
					}
					else
					{
						// A control that cannot take focus passes it to its nearest ancestor that
						// can. If there is none, focus is left as it is.
						var parent = this;
						while (parent.Parent != null)
						{
							parent = parent.Parent;
							if (parent.CanFocus)
							{
								parent.HasFocus = true;
								break;
							}
						}
					}
					input.Handled = true;
				}
				break;
			case FNInputAction.Move:
				if (TouchEnabled && Touching)
				{
					var dx = input.Location.X-touchDownPoint.X;
					var dy = input.Location.Y-touchDownPoint.Y;
					// Distance is the straight line from the down point, truncated to an int. A
					// move of (6,8) gives 10.
					touchDistance = (int)Math.Sqrt(dx*dx + dy*dy);
					input.Handled = true;
				}
				break;
			case FNInputAction.Up:
				if (TouchEnabled && Touching)
				{
                    if (longPressTimer != null) longPressTimer.Stop();
					// A tap needs a single finger that moved less than DefaultMaxTouchDistance,
					// unless the canvas's touch control is an FNButton. It must also be released
					// inside the control: the location is local, from 0 up to but not including
					// Width and Height.
					if (input.NumTouches == 1 && (touchDistance < DefaultMaxTouchDistance ||
						    (canvas != null && canvas.TouchControl is FNButton)))
					{
						if (input.Location.X >= 0 && input.Location.X < Frame.Width &&
							input.Location.Y >= 0 && input.Location.Y < Frame.Height)
						{
							// While a DoubleTapped handler is attached, a single tap is not raised
							// at once. The timer is started instead, and Tapped fires only if no
							// double tap stops it within 0.5 s.
							if (doubleTapTimer != null)
							{
								if (ignoreTap)
								{
									ignoreTap = false;
								}
								else
								{
                                    doubleTapTimer.Start();
								}
							}
							else
							{
								FireTapped();
							}
						}
					}
					input.Handled = true;
				}
				// Touching is cleared on every Up, even when touch is disabled, so the canvas
				// never keeps a stale TouchControl.
				Touching = false;
				// A double tap released outside or after a drag must not swallow the next tap.
				ignoreTap = false;
				break;
			case FNInputAction.DoubleTap:
				if (doubleTapTimer != null)
				{
					if (input.NumTouches == 1 && input.Location.X >= 0 && input.Location.X < Frame.Width &&
						input.Location.Y >= 0 && input.Location.Y < Frame.Height)
					{
						// ignoreTap makes the next Up skip starting the double-tap timer. Without
						// it, the release that ends the double tap would also produce a delayed
						// single Tapped.
						ignoreTap = true;
						doubleTapTimer.Stop();
						DoubleTap();
					}
					input.Handled = true;
				}
				break;
			case FNInputAction.Cancel:
				Touching = false;
				break;
			}
		}

		/// <summary>
		/// Handles mouse input.  To be overridden by derived classes.
		/// </summary>
		/// <param name="input">Mouse input information.</param>
		public virtual void HandleMouseInput(FNMouseInput input)
		{
			if (PassThrough) return;
			
			FireMouseInput(input);

			// handle zooming and panning
			if (zoomEnabled)
			{
				if (input.Action == FNInputAction.Wheel)
				{
					// Each wheel step of 120 changes zoom by 0.1. The Zoom setter clamps the
					// result to MinZoom..MaxZoom.
					Zoom = Zoom + (input.Delta * 0.1f / 120.0f);
					input.Handled = true;
					return;
				}
				
				// Panning uses only the right button and only when CanPan, which means zooming is
				// enabled and MaxPan is non-zero.
				if (input.Button == FNMouseButton.Right && CanPan)
				{
					switch (input.Action)
					{
					case FNInputAction.Down:
						panning = true;
						startPan = Pan;
						startLocation = input.Location;
						input.Handled = true;
						break;
					case FNInputAction.Move:
						if (panning)
						{
							// The drag distance is divided by the zoom so content follows the
							// pointer. A 50 pixel drag at zoom 2 changes the pan by 25.
							var delta = new Point((int)Math.Round((input.Location.X-startLocation.X)/Zoom),
								(int)Math.Round((input.Location.Y-startLocation.Y)/Zoom));
							Pan = new Size(startPan.Width+delta.X, startPan.Height+delta.Y);
						}
						input.Handled = true;
						break;
					case FNInputAction.Up:
						if (panning)
						{
							// Up applies the final delta once more, so a release without a final
							// Move still ends at the pointer position.
							var delta = new Point((int)Math.Round((input.Location.X-startLocation.X)/Zoom),
								(int)Math.Round((input.Location.Y-startLocation.Y)/Zoom));
							Pan = new Size(startPan.Width+delta.X, startPan.Height+delta.Y);
						}
						panning = false;
						input.Handled = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Handles mouse exit input.  To be overridden by derived classes.
		/// </summary>
		public virtual void HandleMouseExit()
		{
		}

		/// <summary>
		/// Handles mouse enter input.  To be overridden by derived classes.
		/// </summary>
		public virtual void HandleMouseEnter()
		{
		}

		/// <summary>
		/// Handles character input.  To be overridden by derived classes.
		/// </summary>
		/// <param name="input">Character input information.</param>
		public virtual void HandleCharInput(FNCharInput input)
		{
		    FireCharInput(input);
		}

		/// <summary>
		/// Handles key input.  To be overridden by derived classes.
		/// </summary>
		/// <param name="input">Key input information.</param>
		public virtual void HandleKeyInput(FNKeyInput input)
		{
		    FireKeyInput(input);

		    switch (input.Key)
		    {
		        case FNKeyCode.Tab:
		            if ((inputTypes & FNInputType.Tab) != 0 && 
		                (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift))
		            {
		                FNControlList controls;
		                int focusedIndex;
		                GetFocusControls(out controls, out focusedIndex);
		                if (controls.Count != 0)
		                {
		                    if (input.Modifiers == FNKeyModifiers.None)
		                        focusedIndex = (focusedIndex != -1) ? (focusedIndex + 1) % controls.Count : 0;
		                    else
		                        focusedIndex = (focusedIndex != -1) ? (focusedIndex + controls.Count - 1) % controls.Count : controls.Count - 1;
		                    var control = controls[focusedIndex];
		                    control.HasFocus = true;
		                    // Focus can land inside a scroll area, so the nearest enclosing
		                    // FNScrollArea is scrolled to show the control.
		                    var parent = control.Parent;
		                    while (parent != null && !(parent is FNScrollArea)) parent = parent.Parent;
		                    if (parent != null && parent is FNScrollArea) ((FNScrollArea)parent).ScrollTo(control);
		                    input.Handled = true;
		                    return;
		                }
		            }
		            break;
			case FNKeyCode.Enter:
			    // Enter and Escape are acted on only without modifiers, and only by the first
			    // enabled, visible button in tab order that has the matching handler flag.
			    if (input.Modifiers == FNKeyModifiers.None)
			        TapEnterHandler(input);
			    break;
			case FNKeyCode.Escape:
			    if (input.Modifiers == FNKeyModifiers.None)
			        TapEscapeHandler(input);
			    break;
            }
		}

		/// <summary>
		/// Makes a list of the child controls in this control that can be tabbed to in sequential order.
		/// The order in the list may not directly correspond to the order the controls are in their parent.
        /// Skips read-only text inputs.
		/// </summary>
		/// <param name="controls">List of controls to be filled in.</param>
		/// <param name="focusedIndex">Index in the list of the focused control.</param>
        public void GetFocusControls(out FNControlList controls, out int focusedIndex)
        {
            controls = new FNControlList(null);
            focusedIndex = -1;
            
            // find the highest parent control from this control supporting tabbing not including the canvas modal control
            var control = this;
            // The search first climbs to the nearest ancestor that accepts Tab. It then climbs
            // further through a continuous run of Tab ancestors to the top one, and never past the
            // canvas's modal control.
            while ((control != canvas.ModalControl) && ((control.InputTypes & FNInputType.Tab) == 0) && control.Parent != null)
                control = control.Parent;
            if ((control.InputTypes & FNInputType.Tab) != 0)
            {
                while (control != canvas.ModalControl && control.Parent != null && (control.Parent.InputTypes & FNInputType.Tab) != 0)
                {
                    control = control.Parent;                           
                }
                GetFocusControls(control, controls, ref focusedIndex);
            }
        }
	
		/// <summary>
		/// Makes a list of the child controls within the specified control that can be tabbed to in sequential order.
		/// The order in the list may not directly correspond to the order the controls are in their parent.
		/// </summary>
		/// <param name="control">Control to be checked out for inclusion in the list.</param>
		/// <param name="controls">List of controls to be filled in.</param>
		/// <param name="focusedIndex">Index in the list of the focused control.</param>
		public virtual void GetFocusControls(FNControl control, FNControlList controls, ref int focusedIndex)
		{
			// Only children after the last visible FNModalOverlay are used, since the overlay
			// covers the ones before it. With no overlay, start ends at -1 and all children are
			// used.
			if (control != null && (control.InputTypes & FNInputType.Tab) != 0)
			{
                // skip any children preceding a modal overlay
                var start = control.Controls.Count-1;
                while (start >= 0 && (!(control.Controls[start] is FNModalOverlay) || !control.Controls[start].Visible)) start--;
                
				// add all of the children that can be tabbed to
				for (var index = start+1; index < control.Controls.Count; index++)
				{
					var child = control.Controls[index];
					var textInput = child as FNTextInput;
					var textItem = child as Settings.FNTextInputItem;
					if (child.Enabled && child.Visible && (textInput == null || !textInput.ReadOnly) && (textItem == null || !textItem.ReadOnly))
					{
						// add this control if it can be tabbed to
						if (child.CanFocus)
						{
							// The list is built depth-first: a control comes before its
							// descendants. Disabled, hidden and read-only text inputs are skipped
							// together with their subtrees.
							if (child.HasFocus) focusedIndex = controls.Count;
							controls.Add(child);
						}
					
						// add descendents that can be tabbed to
						GetFocusControls(child, controls, ref focusedIndex);
					}
				}
			}
		}

		/// <summary>
		/// Gets a list of child controls that can be input focused.  If a child control is already input focused, its index
		/// will be returned in focusedIndex.
		/// </summary>
		public FNControlList GetInputFocusControls(out int focusedIndex)
		{
			var controls = new FNControlList(null);
			focusedIndex = -1;
			GetInputFocusControls(this, controls, ref focusedIndex, true);
			return controls;
		}
		
		private static void GetInputFocusControls(FNControl control, FNControlList controls, ref int focusedIndex, bool down)
		{
			foreach (var child in control.Controls)
			{
                var textInput = child as FNTextInput;
                var textItem = child as Settings.FNTextInputItem;
                if (child.Enabled && child.Visible && (textInput == null || !textInput.ReadOnly) && (textItem == null || !textItem.ReadOnly))
                {
                    // Only text inputs are collected. Other controls are searched for text inputs
                    // inside them, but a text input's own children are not.
                    if (child.HasFocus && (textInput != null || textItem != null))
                    {
                        focusedIndex = controls.Count;
                        controls.Add(child);
                    }
                    else if (child.CanFocus && (textInput != null || textItem != null))
                    {
                        controls.Add(child);
                    }
                    else if (down)
                    {
                        GetInputFocusControls(child, controls, ref focusedIndex, down);
                    }
                }
			}
		}
		
		/// <summary>
		/// Gets a reference to the FNScrollArea control that contains this control.
		/// </summary>
		/// <returns>Reference to this control's FNScrollArea "parent".</returns>
		public FNScrollArea GetTopScrollArea()
		{
			FNScrollArea scrollArea = null;
			// The parent's result is preferred, so this returns the outermost FNScrollArea in the
			// chain, which may be this control.
			if (parent != null) scrollArea = parent.GetTopScrollArea();
			if (scrollArea == null && this is FNScrollArea) scrollArea = this as FNScrollArea;
			return scrollArea;
		}
		
		/// <summary>
		/// Gets the location of the specified control in the coordinate system of this control.
		/// </summary>
		/// <param name="control">Control whose location in this control's coordinate system is to be
		/// determined.  Must be contained within this control.</param>
		/// <returns>Location of the specified control in this control's coordinate system.</returns>
		public virtual Point ControlLocation(FNControl control)
		{
			// Contains searches at any depth. If the control is not contained, the result is
			// Point.Empty, which cannot be told apart from a real location at (0,0).
			if (control != null && Contains(control))
			{
				var location = control.Location;
				control = control.Parent;
				while (control != null && control != this)
				{
					location.X += control.X;
					location.Y += control.Y;
					control = control.Parent;
				}
				return location;
			}		
			return Point.Empty;
		}
		
		/// <summary>
		/// Raises the TouchInput event.
		/// </summary>
		/// <param name="input">Input object to be passed as part of input event.</param>
		protected void FireTouchInput(FNTouchInput input)
		{
		    TouchInput?.Invoke(this, new InputEventArgs(input));
		}
		
		/// <summary>
		/// Raises the MouseInput event.
		/// </summary>
		/// <param name="input">Input object to be passed as part of input event.</param>
		protected void FireMouseInput(FNMouseInput input)
		{
		    MouseInput?.Invoke(this, new InputEventArgs(input));
		}
		
		/// <summary>
		/// Raises the CharInput event.
		/// </summary>
		/// <param name="input">Input object to be passed as part of input event.</param>
		protected void FireCharInput(FNCharInput input)
		{
		    CharInput?.Invoke(this, new InputEventArgs(input));
		}
		
		/// <summary>
		/// Raises the KeyInput event.
		/// </summary>
		/// <param name="input">Input object to be passed as part of input event.</param>
		protected void FireKeyInput(FNKeyInput input)
		{
		    KeyInput?.Invoke(this, new InputEventArgs(input));
		}

        /// <summary>
        /// Taps any control in the enclosing input focus subtree that has its FNButton.EnterHandler property set.
        /// </summary>
        /// <param name="input">FNKeyInput object that was passed to the FNControl.HandleKeyInput method.</param>
        protected void TapEnterHandler(FNKeyInput input)
        {
            FNControlList controls;
            int focusedIndex;
            GetFocusControls(out controls, out focusedIndex);
            foreach (var control in controls)
            {
                var button = control as FNButton;
                if (button != null && button.Enabled && button.Visible && button.EnterHandler)
                {
                    button.Tap();
                    input.Handled = true;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Taps any control in the enclosing input focus subtree that has its FNButton.EscapeHandler property set.
        /// </summary>
        /// <param name="input">FNKeyInput object that was passed to the FNControl.HandleKeyInput method.</param>
        protected void TapEscapeHandler(FNKeyInput input)
        {
            FNControlList controls;
            int focusedIndex;
            GetFocusControls(out controls, out focusedIndex);
            foreach (var control in controls)
            {
                var button = control as FNButton;
                if (button != null && button.Enabled && button.Visible && button.EscapeHandler)
                {
                    button.Tap();
                    input.Handled = true;
                    break;
                }
            }
        }

		/// <summary>
		/// Triggers the escape handler when there is no keyboard input.
		/// </summary>
		/// <returns>True if there a control handled the event</returns>
		public bool TriggerEscapeHandler()
		{
			// A key object is made only to carry the Handled result back to the caller.
			var key = new FNKeyInput(FNKeyCode.Escape, FNKeyModifiers.None);
			TapEscapeHandler(key);
			return key.Handled;
		}

		/// <summary>
		/// Debugging method to dump the controls and their frames to the Console.
		/// </summary>
		public void Dump(FNControl control, bool onlyVisible = false, string indent = "")
		{
			if (indent.Length == 0) Console.WriteLine("=====================================================================");
			if (!onlyVisible || control.Visible)
			{
				Console.WriteLine("{0}{1}  {2}  {3}  {4}", indent, control.Frame, control.Visible, control.Name, control.ToString());
				foreach (var child in control.Controls) Dump(child, onlyVisible, indent+"  ");
			}
		}
		
		/// <summary>
		/// Tests whether the specified pan value is valid for the current zoom.
		/// </summary>
		private bool IsValidPan(Size panToCheck)
		{
			var maxPan = MaxPan;
			var valid = true;
			// A pan counts as valid only when both axes can pan and each value lies within
			// ±MaxPan.
			if (maxPan.Width == 0 || panToCheck.Width < -maxPan.Width || panToCheck.Width > maxPan.Width)
			{
				valid = false;
			}
			else if (maxPan.Height == 0 || panToCheck.Height < -maxPan.Height || panToCheck.Height > maxPan.Height)
			{
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Gets the FNStackContainer in which this control is stored.
		/// </summary>
		public FNStackContainer Stack
		{
			get { return containerInfo.Container as FNStackContainer; }
		}

		/// <summary>
		/// Indicates whether or not this control should use the clipping rectangle set by its parent.
		/// </summary>
		public virtual bool UseParentClipping
		{
			get { return useParentClipping; }
		    set
			{
				if (value != useParentClipping)
				{
					useParentClipping = value;
					SetNeedsRefresh();
				}
			}
		}
		
		/// <summary>
		/// Indicates whether or not this control is simply passing its input through to its descendants.
		/// </summary>
		public virtual bool PassThrough
		{
			get { return passThrough; }
			set { passThrough = value; }
		}

        /// <summary>
        /// Class that raises events needed to support automation.
        /// </summary>
        public FNVirtualView VirtualView
		{
			get
			{
				return virtualView;
			}
			set
			{
                virtualView?.Recycle();
			    virtualView = value;
			}
		}
		
		delegate Point GetCanvasScreenOriginDelegate();
		
        internal virtual Rectangle BoundingRectangle
        {
        	get
        	{
        		// Only this control's own Visible flag is checked, not its ancestors'.
        		if (!Visible) return Rectangle.Empty;
                var loc = canvas.CanvasLocation(this);
                return new Rectangle(loc.X, loc.Y, Width, Height);
            }
        }

		internal Point GetCanvasScreenOrigin()
		{
			if (canvas.InvokeRequired)
			{
				// Canvas calls must run on its UI thread. The delegate is cached so repeated calls
				// from other threads do not allocate a new one each time.
				if (getCanvasScreenOrigin == null) getCanvasScreenOrigin = GetCanvasScreenOrigin;
				return (Point)canvas.Invoke(getCanvasScreenOrigin, null);
			}
			return canvas.PointToScreen(canvas.Location);
		}
		
		/// <summary>
		/// Re-calculates all descendant virtual automation views and notifies that they've changed.
		/// </summary>
		public void RecalculateAllDescendantVirtualViews()
		{
			if (VirtualView != null)
			{
				VirtualView.RaiseLayoutChange();

				foreach (var child in Controls)
					child.RecalculateAllDescendantVirtualViews();
			}
		}
		
		/// <summary>
		/// Determines whether all ancestors of this control are visible.
		/// </summary>
		/// <returns>True if all ancestors of this control are visible</returns>
		internal bool AllAncestorsVisible()
		{
			var allVisible = true;
			
			FNControl current = this;
			do
			{
				// The control itself is included, so a hidden control returns false even if all
				// its parents are visible.
				allVisible = current.Visible;
				current = current.Parent;
			} while(allVisible && current != null);
			
			return allVisible;
		}
		
		//----------------------------------------------------------------
		#region Tooltip properties and methods

        /// <summary>
        /// Optional id used for automation.
        /// </summary>
        public string AutomationId
		{
			get { return automationId; }
			set { automationId = value; VirtualView?.RaiseNameChange(); }
		}
		
		/// <summary>
		/// Indicates whether a tooltip control is in place for this control.
		/// </summary>
		public bool HasTooltip
		{
			get { return tooltip != null; }
		}
		
		/// <summary>
		/// Indicates whether or not the tooltip for this control should be shown.
		/// </summary>
		public bool ShowTooltip
		{
			get { return tooltip != null && tooltip.Show; }
		}
		
		protected int firstTooltip = 1;
		/// <summary>
		/// The first number to use when generating a sequence of tooltip numbers.
		/// </summary>
		public int FirstTooltip
		{
			get { return firstTooltip; }
		}
		
		/// <summary>
		/// The total number of tooltips that have been numbered within this control.
		/// </summary>
		public int NumTooltips
		{
			get { return numTooltips; }
		}
		
		protected int numTooltips = 0;
		
		/// <summary>
		/// Raised when the tooltips for this control and its children are numbered.
		/// </summary>
		public event EventHandler TooltipsNumbered;

		/// <summary>
		/// Gets a reference to this control's tooltip properties.  Adds a tooltip component if one does not
		/// already exist.  It is important to check HasTooltip first if this node is not to be modified!
		/// </summary>
		public FNTooltip Tooltip
		{
			get
			{
				// Reading Tooltip creates one on demand, titled from the button title or from the
				// name with "Tooltip" added.
				if (tooltip == null)
				{
					var button = this as FNButton;
					var title = button != null ? button.Title : name+"Tooltip";
					if (title == null) title = name+"Tooltip";
					tooltip = new FNTooltip(this, title);
					SetNeedsRefresh();
				}
				return tooltip;
			}
		}
		
		/// <summary>
		/// Numbers the tooltips for this control and its children, if tooltips are being shown.
		/// </summary>
        /// <param name="first">First number to be used.</param>
        /// <param name="position">Optional position to be used for all tooltips.</param>
        /// <param name="direction">Optional direction to be used for all tooltips.</param>
		/// <returns>Number of tooltips that were numbered.</returns>
		public virtual int NumberTooltips(int first = 1, FNTooltipPosition position = FNTooltipPosition.Default, FNTooltipDirection direction = FNTooltipDirection.Default)
		{
			firstTooltip = first;
			var number = first;
			foreach (FNControl child in controls)
			{
				if (child.Visible)
				{
					// don't ignore child controls with their own tooltips
					var isLabel = child is FNLabel && !(child is FNLink) && (child.tooltip == null || !child.tooltip.Show);
					var isScrollArea = child is FNScrollArea && !(child is FNTextInput);
					var isItem = child is Settings.FNItem && (child.tooltip == null || !child.tooltip.Show);
					// ignore the following controls
					if (!isLabel && !isScrollArea && !(child is FNImage) && !(child is Settings.FNGroup) && !isItem &&
						!(child is FNList) && !(child is FNTextBlock) && !(child is FNStackContainer) && !(child is FNTabContainer) &&
						!(child is FNXmlHelpSection) && child.Tooltip.Show)
					{
						child.Tooltip.Number = number++;
						if (String.IsNullOrEmpty(child.Tooltip.Title))
						{
							if (child is FNButton)
								child.Tooltip.Title = ((FNButton)child).Title;
							else if (child is FNMenuItem)
								child.Tooltip.Title = ((FNMenuItem)child).Title;
							else if (child is Settings.FNItem)
								child.Tooltip.Title = ((Settings.FNItem)child).Title;
							else
								child.Tooltip.Title = child.Name;
						}
						if (child is FNTextInput)
							child.Tooltip.Position = FNTooltipPosition.MiddleRight;
						else if (position != FNTooltipPosition.Default)
							child.Tooltip.Position = position;
						if (direction != FNTooltipDirection.Default)
							child.Tooltip.Direction = direction;
					}
					// A child's descendants are numbered after the child itself, and the count
					// returned moves the counter on. With first=1, child A takes 1, its two
					// descendants take 2 and 3, and the next sibling starts at 4.
					number += child.NumberTooltips(number, position, direction);
				}
			}
			// The total excludes the first number. Numbering 1 to 3 gives 3.
			numTooltips = number-first;
			FireTooltipsNumbered();
			return numTooltips;
		}
		
		/// <summary>
		/// Raises the TooltipsNumbered event.
		/// </summary>
		protected void FireTooltipsNumbered()
		{
			TooltipsNumbered?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Refreshes the tooltips for this control and its children.
		/// </summary>
		public virtual void RefreshTooltips()
		{
			if (visible)
			{
				if (tooltip != null) tooltip.Refresh(false);
				if (controls != null) foreach (FNControl child in controls) child.RefreshTooltips();
			}
		}

		/// <summary>
		/// Draws the tooltips for this control's children if necessary.
		/// </summary>
		/// <param name="drawState">Current drawing state information.</param>
		public virtual void DrawTooltips(FNDrawState drawState)
		{
			var saveScissor = drawState.Scissor;
			var saveUnderModal = drawState.UnderModal;

			if (ClipTooltips)
			{
				if ((this is FNScrollArea || this is FNList) && !(this is FNTextInput))
				{
					// Tooltips inside a scroll area or list are clipped to its height from its
					// canvas location. The scissor is restored at the end.
					var loc = canvas.CanvasLocation(this);
					drawState.Scissor = Rectangle.Intersect(drawState.Scissor, new Rectangle(drawState.Scissor.X, loc.Y, drawState.Scissor.Width, Height));
				}
			}
			
			// The modal control's own subtree is no longer treated as under the modal, so its
			// tooltips are drawn; the flag is restored once the subtree is done.
			if (this == canvas.ModalControl) drawState.UnderModal = false;
			if (controls != null && canvas.TooltipView != FNTooltipView.None)
			{
				foreach (var child in controls) DrawTooltip(child, drawState);
			}
			
			drawState.Scissor = saveScissor;
			drawState.UnderModal = saveUnderModal;
		}
		
		/// <summary>
		/// Indicates whether tooltips on this control should be clipped by other containers when drawn.
		/// </summary>
		public bool ClipTooltips { get; set; } = true;
		
		/// <summary>
		/// Draws the tooltip for the specified control if necessary.
		/// </summary>
		/// <param name="control">The control to which the tooltip belongs.</param>
		/// <param name="drawState">Current drawing state information.</param>
		public virtual void DrawTooltip(FNControl control, FNDrawState drawState)
		{
			// verify that this tooltip should be drawn
			if (canvas.TooltipView != FNTooltipView.None && control.Visible && !control.Animating)
			{
				// draw the tooltip
				if (!drawState.UnderModal && control.ShowTooltip)
				{
					// In C#, % keeps the sign of the operand, so -90 % 360 is -90 and the loop
					// turns it into 270. Number-only view never rotates.
					var tooltipRotation = canvas.TooltipView != FNTooltipView.Number ? control.Tooltip.Rotation%360.0f : 0.0f;
					while (tooltipRotation < 0.0f) tooltipRotation += 360.0f;
					var imageRotation = tooltipRotation;
					if (control.Tooltip.Direction == FNTooltipDirection.Left) imageRotation += 180.0f;
					var textRotation = tooltipRotation;
					// Text that would face between 90 and 270 degrees is turned a further 180 so
					// it never reads upside down. For example, 180 becomes 360.
					if (textRotation > 90.0f && textRotation <= 270.0f) textRotation += 180.0f;
					
					// draw the tooltip image
					drawState.Rotation = imageRotation;
					DrawControl(control.Tooltip.Image, drawState);

					// draw the tooltip number, as the tooltip's refresh set it visible
					drawState.Rotation = textRotation;
					DrawControl(control.Tooltip.NumberLabel, drawState);
					
					// draw the tooltip text, as the tooltip's refresh set it visible
					DrawControl(control.Tooltip.TitleLabel, drawState);

					// restore the draw state
					drawState.Rotation = 0.0f;
				}
				
				// draw the tooltips for this control's children
				control.DrawTooltips(drawState);
			}
		}
		#endregion
		//----------------------------------------------------------------

		//================================================================
		// shared data
		//================================================================

		public static int DefaultMaxTouchDistance = FNCanvas.Scale(10);

        /// <summary>
        /// Divided by 1000 at use, because FNTimer takes seconds.
        /// </summary>
        private const float DoubleClickTimeMs = 500.0f;
        protected const double LongPressTimeout = 1.0; // s
		
		protected static int idCount = 0;
		protected static Dictionary<int, FNControl> controlsList = new Dictionary<int, FNControl>();
		protected static int refreshCount = 0;
		protected static int setNeedsRefreshCount = 0;
		private GetCanvasScreenOriginDelegate getCanvasScreenOrigin = null;
	}
}
