using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using CodeGenerator;

namespace pelroRix
{
    /// <summary>
    /// A panel element that follows the device and scales with its panel.
    /// </summary>
    public interface IGaldeviaControl
    {
        void setDevice(IDeviceObject device);
        void afterDesignerInit();
        void scale(object sender, EventArgs e);
    }

    /// <summary>
    /// What the main window calls on the keypad panel it shows.
    /// </summary>
    public interface ICoscomPanel
    {
        void AfterDesignerInit();
        void ConfigurationChanged(object configuration);
        void SetDevice(IDeviceObject device, bool flag);
    }

    /// <summary>
    /// Base of the keypad panels. It hands the device to every IGaldeviaControl on the panel, and
    /// scales them when the panel changes size.
    /// </summary>
    public class GaldeviaPanel : UserControl, ICoscomPanel
    {
        /// <summary>
        /// True while the elements take their new bounds. Elements that copy the panel's picture
        /// wait for the pass that follows.
        /// </summary>
        public bool isResizing = false;

        protected IDeviceObject MyDevice;

        public IDeviceObject CurrentDevice
        {
            get { return MyDevice; }
        }

        /// <summary>
        /// Must run once the designer layout is complete. Every element records it as the base of
        /// its scaling, and from then on each size change of the panel scales them.
        /// </summary>
        public void AfterDesignerInit()
        {
            foreach (IGaldeviaControl c in findGaldeviaControls(this))
            {
                c.afterDesignerInit();
            }
            this.SizeChanged += new EventHandler(GaldeviaPanel_SizeChanged);
        }

        public virtual void ConfigurationChanged(object configuration)
        {
            if (configuration is CommonClasses.Configuration)
            {
                foreach (IGaldeviaControl c in findGaldeviaControls(this))
                {
                    if (c is BuzzerComponent)
                        ((BuzzerComponent)c).setPlayBuzzerSound(((CommonClasses.Configuration)configuration).PlayBuzzerSound);
                }
            }
        }

        /// <summary>
        /// An element that refuses the device throws, and the caller drops the panel. The flag is
        /// not used: its only caller passes false and no code gives true a meaning.
        /// </summary>
        public void SetDevice(IDeviceObject device, bool flag)
        {
            MyDevice = device;
            foreach (IGaldeviaControl c in findGaldeviaControls(this))
            {
                c.setDevice(device);
            }
        }

        /// <summary>
        /// Returns the device's service of the given type, or null when there is none.
        /// </summary>
        public IServiceObject GetService(string serviceType)
        {
            if (MyDevice == null) return null;
            foreach (IServiceObject o in MyDevice.Services)
            {
                if (o.ServiceType.Equals(serviceType)) return o;
            }
            return null;
        }

        /// <summary>
        /// First every element takes its new bounds, then each is scaled once more with the layout
        /// complete, so that a copy of the panel's picture shows every element in its new place.
        /// </summary>
        private void GaldeviaPanel_SizeChanged(object sender, EventArgs e)
        {
            List<IGaldeviaControl> controls = findGaldeviaControls(this);
            isResizing = true;
            foreach (IGaldeviaControl c in controls)
            {
                c.scale((c is Control) ? ((Control)c).Parent : this, e);
            }
            isResizing = false;
            foreach (IGaldeviaControl c in controls)
            {
                c.scale((c is Control) ? ((Control)c).Parent : this, e);
            }
        }

        /// <summary>
        /// The elements among the child controls, searched through containers but not inside an
        /// element, and the components of the panel's designer container (FailSafeComponent and
        /// BuzzerComponent are not in Controls). The container is the private field "components"
        /// of the derived panel, read by reflection.
        /// </summary>
        private List<IGaldeviaControl> findGaldeviaControls(Control parent)
        {
            List<IGaldeviaControl> ret = new List<IGaldeviaControl>();
            foreach (Control c in parent.Controls)
            {
                if (c is IGaldeviaControl)
                    ret.Add((IGaldeviaControl)c);
                else
                    ret.AddRange(findGaldeviaControls(c));
            }
            if (parent == this)
            {
                FieldInfo f = this.GetType().GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
                IContainer container = (f == null) ? null : (IContainer)f.GetValue(this);
                if (container != null)
                {
                    foreach (IComponent o in container.Components)
                    {
                        if (o is IGaldeviaControl) ret.Add((IGaldeviaControl)o);
                    }
                }
            }
            return ret;
        }
    }
}
