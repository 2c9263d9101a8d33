// Plain stand-in for the host program's plug-in API: only the members the plug-in uses.
// The host program that loads plug-ins is not part of this code base.
using System;
using System.Windows.Forms;

namespace CronosII
{
    public enum CronosPluginType { Modelling }

    /// <summary>Marks a class the host loads as a plug-in, with its name and the menu it goes to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CronosPluginAttribute : Attribute
    {
        public CronosPluginAttribute(string name, CronosPluginType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public CronosPluginType Type { get; private set; }
    }

    /// <summary>The host's main window, as a plug-in sees it.</summary>
    public interface IShell
    {
        void DropIntoWorkspace(object item);
    }

    public interface IPlugin
    {
        void Initialize(ToolStripDropDown dropDown, IShell parent);
    }
}
