/*
 * Shows a device's type, default type, firmware version, OEM code and option version in a dialog.
 * The constructor fills every value label with the "notAvailable" text. setDevice then picks the
 * two services it needs from the device's service list, throws if either is missing, and calls
 * RefreshValues. RefreshValues marks each label "Evaluating", queries both services and writes the
 * results. Every label write in RefreshValues goes through Invoke, so it runs on the thread that
 * owns the form's handle.
 */
using System;
using System.Text;


using System.Resources;
using System.Reflection;


using System.Windows.Forms;

using CodeGenerator;


using GeneralSources.Observer.Complex_With_Args;

namespace WelreDor
{
    using XDOP.schemas_galdevia_org.service; 
    namespace GuiElements
    {
        public partial class DeviceInformation : Form
        {
                /// <summary>
                /// Reads localized strings from the "WelreDor.TextResource" resource in the
                /// executing assembly; the constructor and RefreshValues both use it.
                /// </summary>
                private ResourceManager m_TextResourceManager;
                /// <summary>
                /// Assigned by setDevice; RefreshValues queries only when this field and MyService
                /// are both non-null.
                /// </summary>
                private ISTreadmillGeneralConfig MyGeneralConfigService = null;
                private ISTreadmillOptions MyService = null;


            public DeviceInformation()
            {
                InitializeComponent();

                m_TextResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());

                // These placeholders stay in place until setDevice runs RefreshValues, and also
                // when setDevice throws.
                lbDefaultType.Text = m_TextResourceManager.GetString("notAvailable");
                lbFirmwareVersion.Text = m_TextResourceManager.GetString("notAvailable");
                lbOEMCode.Text = m_TextResourceManager.GetString("notAvailable");
                lbType.Text = m_TextResourceManager.GetString("notAvailable");
                lbOptionVersion.Text = m_TextResourceManager.GetString("notAvailable");
            }


            private void SetLabelText(Label t, string text)
            {
                t.Text = text;
            }

            private void SetLabelText(ListViewItem.ListViewSubItem t, string text)
            {
                t.Text = text; 
            }

            /// <summary>
            /// The fields are not reset before the loop, so a service found by an earlier call
            /// stays in use. If several services share a type, the last one in the list wins.
            /// </summary>
            public void setDevice(CodeGenerator.IDeviceObject device)
            {
                foreach (IServiceObject serviceObject in device.Services)
                {
                    // Matches by comparing ServiceType with the generated type's
                    // CodeGeneratorServiceType. The cast then throws InvalidCastException if the
                    // object does not implement the interface.
                    if (serviceObject.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillOptions.CodeGeneratorServiceType))
                    {
                        MyService = (XDOP.schemas_galdevia_org.service.ISTreadmillOptions)serviceObject;
                    }
                    else if (serviceObject.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
                    {
                        MyGeneralConfigService = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)serviceObject;
                    }
                }

                // The general config service is checked first, so its absence is reported even
                // when the options service is also missing.
                if (MyGeneralConfigService == null)
                {
                    throw new Exception("Treadmill options: required service not found");
                }

                if (MyService == null)
                {
                    throw new Exception("Treadmill options: required service not found");
                }

                RefreshValues();

            }

            private void RefreshValues()
            {
                // Invoke is synchronous, so each label is updated on the UI thread before the next
                // call starts.
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbDefaultType, m_TextResourceManager.GetString("Evaluating") });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbFirmwareVersion, m_TextResourceManager.GetString("Evaluating") });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbOEMCode, m_TextResourceManager.GetString("Evaluating") });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbType, m_TextResourceManager.GetString("Evaluating") });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbOptionVersion, m_TextResourceManager.GetString("Evaluating") });
        
                if ((MyGeneralConfigService != null) && (MyService != null))
                {
                    // The getters fill these locals through ref parameters, so a getter that
                    // leaves one untouched shows 0 or an empty string.
                    byte defaultmajorType = 0;
                    byte defaultsubType = 0;

                    string firmwareVersion = "";
                    byte oemCode = 0;

                    byte majorType = 0;
                    byte subType = 0;

                    string optionVersion = "";

                    MyGeneralConfigService.GetDefaultType(ref defaultmajorType, ref defaultsubType);
                    MyGeneralConfigService.GetFirmwareVersion(ref firmwareVersion);
                    MyGeneralConfigService.GetOEMCode(ref oemCode);
                    MyGeneralConfigService.GetType(ref majorType, ref subType);
                    MyService.GetVersion(ref optionVersion);

                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbFirmwareVersion, firmwareVersion });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbOEMCode, oemCode.ToString() });
                // Major and sub type are joined with a dot, e.g. majorType 2 and subType 5 give
                // "2.5".
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbType, majorType.ToString() + "." + subType.ToString() });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbDefaultType, defaultmajorType.ToString() + "." + defaultsubType.ToString() });
                this.Invoke(new SetLabelTextDelegate(SetLabelText), new Object[] { this.lbOptionVersion, optionVersion});
                }
            }

            /// <summary>
            /// This signature matches the Label overload of SetLabelText, so Invoke always calls
            /// that overload.
            /// </summary>
            private delegate void SetLabelTextDelegate(Label t, string text);

            private void button1_Click(object sender, EventArgs e)
            {
                this.Close();
            }
        }
    }
}
