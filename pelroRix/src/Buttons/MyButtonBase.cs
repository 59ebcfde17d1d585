/*
 * Abstract WinForms button base that can show a colour-inverted copy of its background while the
 * left mouse button holds it down. MouseDown and MouseUp swap BackgroundImage between two prebuilt
 * bitmaps, and while pressed the button listens to its form's Deactivate so a lost focus still
 * releases it. scale resizes and moves the button in proportion to a sender control and rebuilds
 * both bitmaps, either from the background image, from the control itself, or from the parent's
 * pixels behind a transparent button. afterDesignerInit must run before scale, since it records
 * the base sizes that scale divides by. setDevice assigns the device service handles and then
 * calls the subclass hook setMyDeviceCode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace pelroRix.Buttons
{
    [MyButton(typeof(CoolDownButton))]
    public abstract class MyButtonBase : Button, IGaldeviaControl
    {

        /// <summary>
        /// Background shown when not pressed; scale builds it and MouseUp assigns it when inversion
        /// is on.
        /// </summary>
        private Bitmap bmReleased;
        /// <summary>
        /// Background shown while pressed; scale builds it as an inverted copy when isMouseDown is
        /// false.
        /// </summary>
        private Bitmap bmPressed;
        /// <summary>
        /// Shared by the mouse handlers and scale, so the press flag and background swap cannot
        /// interleave with the bitmap rebuild.
        /// </summary>
        private Object lockObjectSwitchBackground = new Object();
        /// <summary>
        /// The source image, kept apart from BackgroundImage because BackgroundImage is later
        /// replaced by the generated bitmaps; scale prefers this one when redrawing.
        /// </summary>
        protected System.Drawing.Image RealBackgroundImage = null;

        /// <summary>
        /// Called at the end of setDevice, after the Service_ fields are filled.
        /// </summary>
        public abstract void setMyDeviceCode();
        internal abstract void parentcontrol_KeyDown(object sender, KeyEventArgs e);
        internal abstract void parentcontrol_KeyUp(object sender, KeyEventArgs e);


        /// <summary>
        /// Handles to the machine's device services. They start null and setDevice assigns
        /// those the device has.
        /// </summary>
        internal XDOP.schemas_galdevia_org.service.ISTreadmillUserControl Service_usercontrol = null;
        internal XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel Service_userinterfaceService = null;
        internal XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl Service_directControlService = null;
        internal XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel Service_userinterfaceServiceMCU2 = null;
        internal XDOP.schemas_galdevia_org.service.ISTreadmillMeasures Service_measures = null;
        internal XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig Service_GeneralConfig = null;

        private bool MyOnPressInvertBackGround = false;

        /// <summary>
        /// When true, the mouse handlers swap BackgroundImage between bmPressed and bmReleased, and
        /// scale builds those bitmaps; when false, scale only moves and resizes the button.
        /// </summary>
        public bool OnPressInvertBackGround
        {
            get { return MyOnPressInvertBackGround; }
            set { MyOnPressInvertBackGround = value; }
        }

        public MyButtonBase()
            :
            base()
        {
            this.MouseDown += MyButtonBase_MouseDown;
            this.MouseUp += MyButtonBase_MouseUp;
        }

        //handle mouse down state when the form loses focus
        public Boolean isMouseDown = false;

        /// <summary>
        /// Handler added to the form's Deactivate on mouse down; it fakes a left-button mouse-up so
        /// the button does not stay pressed when the form loses focus.
        /// </summary>
        private void Form_LostFocus(object sender, EventArgs e)
        {
            if (isMouseDown)
            {
                // Marshals the call to the control's thread when Deactivate arrives from another
                // thread.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MouseEventHandler(MyButtonBase_MouseUp), this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                }
                else
                {
                    MyButtonBase_MouseUp(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                }
            }
        }

        /// <summary>
        /// Restores the released background, clears the press flag and removes the Deactivate
        /// handler that MouseDown added, so each press subscribes once and each release
        /// unsubscribes. Any exception here is caught and ignored.
        /// </summary>
        internal void MyButtonBase_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // A disposed button is left alone, since touching its image or form would throw.
                if (this.IsDisposed || this.Disposing)
                {
                    return;
                }


                lock (this.lockObjectSwitchBackground)
                {
                    if (OnPressInvertBackGround)
                    {
                        this.BackgroundImage = bmReleased;
                    }

                    //reset mousedown flag
                    isMouseDown = false;
                }

                //remove Lost focus handler
                var form = this.FindForm();
                if (form != null)
                {
                    form.Deactivate -= Form_LostFocus;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Only the left button sets the press flag, hooks Deactivate and shows the pressed image;
        /// Update then repaints at once, whichever button was pressed.
        /// </summary>
        internal void MyButtonBase_MouseDown(object sender, MouseEventArgs e)
        {


            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            try
            {
                if (e.Button == MouseButtons.Left)
                {


                    lock (this.lockObjectSwitchBackground)
                    {

                        //set mousedown flag
                        isMouseDown = true;

                        //set form lost focus handler
                        var form = this.FindForm();
                        if (form != null)
                        {
                            form.Deactivate += Form_LostFocus;
                        }

                        if (OnPressInvertBackGround)
                        {
                            this.BackgroundImage = bmPressed;

                        }

                    }
                }

                Update();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses strict comparisons, so edge points count as outside: for a rectangle at (0,0) of
        /// size 10x10, (5,5) is inside while (0,5) and (10,5) are not.
        /// </summary>
        protected bool isPointinRectangle(Point point, Rectangle rec)
        {

            bool isInXBounderies = rec.X < point.X && (rec.X + rec.Width) > point.X;
            bool isInYBounderies = rec.Y < point.Y && (rec.Y + rec.Height) > point.Y;

            if (isInXBounderies)
            {
                return isInYBounderies;
            }
            return false;

        }

      
        private Point initalLocation = Point.Empty;
        private Size initialSize = Size.Empty;
        private Size initialParentSize = Size.Empty;

        private Size parentSize = new Size();
        private Bitmap parentBitmap = null;

        /// <summary>
        /// Scales the button by the ratio of the sender's current size to initialParentSize, then
        /// rebuilds the two background bitmaps. afterDesignerInit must have run first, otherwise
        /// initialParentSize is zero and the ratios are not finite.
        /// </summary>
        public void scale(Object sender, EventArgs e)
        {
            double ratioParent_X = (1d / (float)initialParentSize.Width) * (float)((Control)sender).Width;
            double ratioParent_Y = (1d / (float)initialParentSize.Height) * (float)((Control)sender).Height;


            // Example: base parent 400x300 and sender 800x600 give ratios 2 and 2, so a base
            // location (10,20) becomes (20,40) and a base size 50x30 becomes 101x61, the +1 being
            // added before truncation.
            int newLocationX = (int)(((float)initalLocation.X) * ratioParent_X);
            int newLocationY = (int)(((float)initalLocation.Y) * ratioParent_Y);
            int newSizeX = (int)(((float)initialSize.Width) * ratioParent_X + 1);
            int newSizeY = (int)(((float)initialSize.Height) * ratioParent_Y + 1);
            this.Location = new Point(newLocationX, newLocationY);
            this.Size = new Size(newSizeX, newSizeY);

            //change internal stuff
            if (this.Width == 0 || this.Height == 0)
            {
                // A zero-sized button gets 1x1 placeholder bitmaps, because a Bitmap cannot have a
                // zero width or height.
                bmReleased = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bmPressed = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                return;
            }

            // This branch builds the bitmaps from whatever the parent draws behind a transparent
            // button. It runs only while BackgroundImage is null; once a mouse handler assigns one
            // of the bitmaps, later calls take the other branch.
            if ((this.BackColor == Color.Transparent && OnPressInvertBackGround) && this.BackgroundImage == null)
            {
                //Transparent Methode

                //check availability and maybe break

                //this is not availabe while the panel is resizing
                GaldeviaPanel p = findGaldeviaPanel(this);
                // Returning here keeps the previous bitmaps.
                if (p == null || p.isResizing)
                {
                    return;

                }
                // Each side is clamped to at least 1 pixel so the Bitmap constructor gets a valid
                // size.
                parentBitmap = new Bitmap(this.Parent.Width == 0 ? 1 : this.Parent.Width, this.Parent.Height == 0 ? 1 : this.Parent.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // The button is hidden while the parent renders itself, so the capture holds only
                // what lies behind it.
                this.Visible = false;
                lock (this.lockObjectSwitchBackground)
                {

                    if (this.Parent.Size.Width > 0)
                    {
                        if (this.Parent.Size.Height > 0)
                        {
                            this.Parent.DrawToBitmap(parentBitmap, new Rectangle(0, 0, (this.Parent.Width == 0 ? 1 : this.Parent.Width), (this.Parent.Height == 0 ? 1 : this.Parent.Height)));
                        }
                    }

                    this.Visible = true;

                    parentSize = this.Parent.Size;

                    // The bitmaps use initialSize once afterDesignerInit has recorded it, and the
                    // current size only before that.
                    bmReleased = new Bitmap(initialSize == Size.Empty ? this.Width : initialSize.Width, initialSize == Size.Empty ? this.Height : initialSize.Height);
                    bmPressed = new Bitmap(initialSize == Size.Empty ? this.Width : initialSize.Width, initialSize == Size.Empty ? this.Height : initialSize.Height);
                    System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(bmReleased);
                    // Copies the parent's pixels at the button's location into the bitmap, so the
                    // transparent button looks like its surroundings.
                    g2.DrawImage(parentBitmap, new System.Drawing.Rectangle(0, 0, bmReleased.Width, bmReleased.Height),
                        new System.Drawing.Rectangle(this.Location.X, this.Location.Y,
                            bmReleased.Width, bmReleased.Height), System.Drawing.GraphicsUnit.Pixel);
                    g2.Dispose();


                    System.Drawing.Graphics g3 = System.Drawing.Graphics.FromImage(bmPressed);
                    g3.DrawImage(parentBitmap, new System.Drawing.Rectangle(0, 0, bmPressed.Width, bmPressed.Height),
                        new System.Drawing.Rectangle(this.Location.X, this.Location.Y,
                            bmPressed.Width, bmPressed.Height), System.Drawing.GraphicsUnit.Pixel);
                    g3.Dispose();



                    //make pressed image inverted
                    System.Drawing.Imaging.BitmapData bmpData;

                    // The bitmap locked here depends on isMouseDown, and the same bitmap is
                    // unlocked below, so both branches must stay paired.
                    if (isMouseDown == false)
                    {
                        bmpData = bmPressed.LockBits(new System.Drawing.Rectangle(0, 0, bmPressed.Width, bmPressed.Height),
                             System.Drawing.Imaging.ImageLockMode.ReadWrite, bmPressed.PixelFormat);
                    }
                    else
                    {
                        bmpData = bmReleased.LockBits(new System.Drawing.Rectangle(0, 0, bmReleased.Width, bmReleased.Height),
                           System.Drawing.Imaging.ImageLockMode.ReadWrite, bmReleased.PixelFormat);
                    }
                    IntPtr Pixel1 = bmpData.Scan0;
                    // A 32bpp bitmap has 4 bytes per pixel and no row padding, so width*height*4
                    // covers the whole locked buffer.
                    var bytes = bmPressed.Width * bmPressed.Height * 4;
                    byte[] PixelArray1 = new byte[bytes];
                    System.Runtime.InteropServices.Marshal.Copy(Pixel1, PixelArray1, 0, bytes);
                    // Inverts the blue, green and red bytes and leaves alpha at i+3: a pixel
                    // stored as (10,200,0,255) becomes (245,55,255,255).
                    for (int i = 0; i < PixelArray1.Length - 2; i += 4)
                    {
                        PixelArray1[i] = (byte)(255 - PixelArray1[i]);
                        PixelArray1[i + 1] = (byte)(255 - PixelArray1[i + 1]);
                        PixelArray1[i + 2] = (byte)(255 - PixelArray1[i + 2]);
                    }

                    System.Runtime.InteropServices.Marshal.Copy(PixelArray1, 0, Pixel1, bytes);

                    if (isMouseDown == false)
                    {
                        bmPressed.UnlockBits(bmpData);
                    }
                    else
                    {
                        bmReleased.UnlockBits(bmpData);
                    }
                }
            }
            else
            {
                // Without inversion nothing is rebuilt; the button is only moved and resized.
                if (OnPressInvertBackGround)
                {
                    bmReleased = new Bitmap(this.Width, this.Height);
                    bmPressed = new Bitmap(this.Width, this.Height);

                    if (this.BackgroundImage != null)
                    {
                        System.Drawing.Graphics gTemp = null;
                        gTemp = System.Drawing.Graphics.FromImage(bmReleased);

                        // RealBackgroundImage is drawn when set, because BackgroundImage may
                        // already be one of the earlier generated bitmaps. The image is stretched
                        // to the new button size.
                        if (RealBackgroundImage != null)
                        {
                            gTemp.DrawImage(RealBackgroundImage, 0, 0, bmReleased.Width, bmReleased.Height);
                        }
                        else
                        {
                            gTemp.DrawImage(this.BackgroundImage, 0, 0, bmReleased.Width, bmReleased.Height);
                        }
                        gTemp.Dispose();
                        gTemp = System.Drawing.Graphics.FromImage(bmPressed);

                        if (RealBackgroundImage != null)
                        {
                            gTemp.DrawImage(RealBackgroundImage, 0, 0, bmPressed.Width, bmPressed.Height);
                        }
                        else
                        {
                            gTemp.DrawImage(this.BackgroundImage, 0, 0, bmPressed.Width, bmPressed.Height);
                        }
                       
                        gTemp.Dispose();

                        // Shows the bitmap that matches the current press state right away.
                        if (isMouseDown == true)
                        {
                            this.BackgroundImage = bmPressed;
                        }
                        else
                        {
                            this.BackgroundImage = bmReleased;
                        }
                    }
                    else
                    {
                        // With no background image, the button renders itself into both bitmaps.
                        this.DrawToBitmap(bmReleased, new Rectangle(0, 0, this.Width, this.Height));
                        this.DrawToBitmap(bmPressed, new Rectangle(0, 0, this.Width, this.Height));
                    }

                    // Same inversion as in the transparent branch: the bitmap chosen by
                    // isMouseDown is locked, its colour bytes flipped, and the same bitmap
                    // unlocked.
                    lock (this.lockObjectSwitchBackground)
                    {
                        System.Drawing.Imaging.BitmapData bmpData;

                        if (isMouseDown == false)
                        {
                            bmpData = bmPressed.LockBits(new System.Drawing.Rectangle(0, 0, bmPressed.Width, bmPressed.Height),
                                 System.Drawing.Imaging.ImageLockMode.ReadWrite, bmPressed.PixelFormat);
                        }
                        else
                        {
                            bmpData = bmReleased.LockBits(new System.Drawing.Rectangle(0, 0, bmReleased.Width, bmReleased.Height),
                             System.Drawing.Imaging.ImageLockMode.ReadWrite, bmReleased.PixelFormat);
                        }

                        IntPtr Pixel1 = bmpData.Scan0;
                        var bytes = bmPressed.Width * bmPressed.Height * 4;
                        byte[] PixelArray1 = new byte[bytes];
                        System.Runtime.InteropServices.Marshal.Copy(Pixel1, PixelArray1, 0, bytes);
                        for (int i = 0; i < PixelArray1.Length - 2; i += 4)
                        {
                            PixelArray1[i] = (byte)(255 - PixelArray1[i]);
                            PixelArray1[i + 1] = (byte)(255 - PixelArray1[i + 1]);
                            PixelArray1[i + 2] = (byte)(255 - PixelArray1[i + 2]);
                        }
                        System.Runtime.InteropServices.Marshal.Copy(PixelArray1, 0, Pixel1, bytes);
                        if (isMouseDown == false)
                        {
                            bmPressed.UnlockBits(bmpData);
                        }
                        else
                        {
                            bmReleased.UnlockBits(bmpData);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Walks up from c itself through its parents. It returns null when no ancestor is a
        /// GaldeviaPanel.
        /// </summary>
        private GaldeviaPanel findGaldeviaPanel(Control c)
        {
            if (c is GaldeviaPanel)
            {
                return ((GaldeviaPanel)c);
            }
            else
            {
                if (c.Parent != null)
                {
                    return findGaldeviaPanel(c.Parent);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Set by afterDesignerInit; SetBackGroundImage only calls scale once it is true.
        /// </summary>
        private bool AfterDesignerInit = false;
        /// <summary>
        /// Records the designer-time size, location and parent size that later scale ratios start
        /// from. It needs a non-null Parent, and it keeps an existing RealBackgroundImage, such as
        /// one set earlier by SetBackGroundImage.
        /// </summary>
        public void afterDesignerInit()
        {
            if (RealBackgroundImage == null)
            {
                RealBackgroundImage = this.BackgroundImage;
            }
            initialSize = this.Size;
            initialParentSize = this.Parent.Size;
            initalLocation = this.Location;
            AfterDesignerInit = true;
        }

        /// <summary>
        /// Picks the device's services by their ServiceType into the Service_ fields, then lets
        /// the subclass do its own device set-up in setMyDeviceCode.
        /// </summary>
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            // Each service is matched on its ServiceType, and a later service of the same type
            // overwrites the earlier one; types not listed leave their field unchanged.
            foreach (CodeGenerator.IServiceObject o in device.Services)
            {
                if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillUserControl.CodeGeneratorServiceType))
                    Service_usercontrol = (XDOP.schemas_galdevia_org.service.ISTreadmillUserControl)o;
                else if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD6x4Panel.CodeGeneratorServiceType))
                    Service_userinterfaceService = (XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel)o;
                else if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillDirectControl.CodeGeneratorServiceType))
                    Service_directControlService = (XDOP.schemas_galdevia_org.service.ISTreadmillDirectControl)o;
                else if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TerminalLCD4x4Panel.CodeGeneratorServiceType))
                    Service_userinterfaceServiceMCU2 = (XDOP.schemas_galdevia_org.service.ISTerminalLCD4x4Panel)o;
                else if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillMeasures.CodeGeneratorServiceType))
                    Service_measures = (XDOP.schemas_galdevia_org.service.ISTreadmillMeasures)o;
                else if (o.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
                    Service_GeneralConfig = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)o;
            }
            setMyDeviceCode();
        }

        //if this is changed while the program is running it needs a BeginInvoke
        public void SetBackGroundImage(Control parent, Image image)
        {
            // A disposed control is skipped, since reading Handle below would throw.
            if (this.IsDisposed)
            {
                return;
            }
            // Both fields get the image, so a later scale redraws from it and not from a generated
            // bitmap.
            RealBackgroundImage = image;
            this.BackgroundImage = image;
            // Reading Handle makes the control create its window handle if it does not have one
            // yet.
            var handle = this.Handle;

        

            // Before afterDesignerInit, scale has no base sizes, so the image is only stored and shown.
            if (AfterDesignerInit)
            {
                scale(parent, new EventArgs());
            }
        }

    }
}
