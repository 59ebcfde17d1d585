/*
 * Holds a component container that only InitializeComponent creates, and the constructor never
 * calls it.
 */
namespace CommonClasses
{
    using System.ComponentModel;
    using System.Resources;
    using System.Windows.Forms;

    internal class UserDataFolder
    {
        private IContainer components;

        public UserDataFolder()
        {
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
