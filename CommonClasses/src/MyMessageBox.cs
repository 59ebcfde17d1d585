/*
 * Shows a message box through CopeControls.Message.DisplayLocal, with button captions read from
 * the CommonClasses.Resources_Text resources. The resource manager is built on the first call and
 * kept in a static field for every later call.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;


namespace CommonClasses
{
  public class MyMessageBox
  {
    private static ResourceManager m_ResourceManager;

    public static DialogResult Show(String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
    {
        // Created only on the first call, then reused by every later call.
        if (null == m_ResourceManager)
        {
            m_ResourceManager = new ResourceManager("CommonClasses.Resources_Text", Assembly.GetExecutingAssembly());
        }
        if (buttons == MessageBoxButtons.OK)
            return CopeControls.Message.DisplayLocal(text, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, m_ResourceManager.GetString("ok"), m_ResourceManager.GetString("no"), m_ResourceManager.GetString("cancel"));
        else if (buttons == MessageBoxButtons.OKCancel)
        {
            // The localized "ok" and "cancel" captions fill the first two caption slots, and a Yes
            // result is mapped to OK. Any other result becomes Cancel.
            return ((DialogResult.Yes == CopeControls.Message.DisplayLocal(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, m_ResourceManager.GetString("ok"), m_ResourceManager.GetString("cancel"), m_ResourceManager.GetString("cancel"))) ? DialogResult.OK : DialogResult.Cancel);
        }
        else
            return CopeControls.Message.DisplayLocal(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, m_ResourceManager.GetString("yes"), m_ResourceManager.GetString("no"), m_ResourceManager.GetString("cancel"));
    }
  }
}
