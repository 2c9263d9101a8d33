using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Reflection;

using TorteDex;
using System.Windows.Forms;
using CronosII;
using TorteDex.ModelFramework.Models;

namespace ExamplePlugin
{
    /// <summary>
    /// Contains some non-standard-issue model types that users may find useful, or
    /// who simply want to see for themselves how to write a plug in for Cronos II.
    /// </summary>
    [CronosPlugin("Extra Models", CronosPluginType.Modelling)]
    public class ExtraModels : IPlugin
    {
        #region IPlugin Members

        /// <summary>
        /// Puts the item(s) from this plug in into the correct location in the
        /// CronosII menu structure.
        /// </summary>
        /// <param name="dropDown">The main menu of Cronos II to which items are to be
        /// added, in this case the "Model" menu, but could be menus under it depending
        /// on how the type of the plugin has been specified to be.</param>
        /// <param name="parent">The main interface of Cronos II, which will be used to
        /// add the model to the workspace aka "IShell".</param>
        public void Initialize(ToolStripDropDown dropDown, IShell parent)
        {
            this.shell = parent;
            ToolStripButton adaptiveButton = new ToolStripButton("AR(1)");
            adaptiveButton.Click += new EventHandler(this.MenuCall);

            ToolStripMenuItem adaptiveItem = new ToolStripMenuItem("Adaptive",
                null, new ToolStripItem[] { adaptiveButton });
            dropDown.Items.Add(adaptiveItem);

            ToolStripButton switchingButton = new ToolStripButton("AR(1)");
            switchingButton.Click += new EventHandler(this.MenuCall2);
            ToolStripMenuItem switchingItem = new ToolStripMenuItem("Switching",
                                Resources.switcharma, switchingButton);
            dropDown.Items.Add(switchingItem);

            ToolStripButton acfButton = new ToolStripButton("ACF Model");
            acfButton.Click += new EventHandler(this.MenuCall3);
            ToolStripMenuItem experimentalItem = new ToolStripMenuItem("Experimental",
                                null, new ToolStripItem[]{acfButton});
            dropDown.Items.Add(experimentalItem);


            dropDown.AutoSize = false;
            dropDown.AutoSize = true;
        }

        /// <summary>
        /// Shell reference.
        /// </summary>
        private IShell shell;

        #endregion 

        #region Event Handlers

        /// <summary>
        /// Adds an adaptive AR model to the workspace.
        /// </summary>
        /// <param name="para1">Don't care.</param>
        /// <param name="para2">Don't care.</param>
        public void MenuCall(object para1, EventArgs para2)
        {
            AdaptiveARModel model = new AdaptiveARModel();
            shell.DropIntoWorkspace(model);
        }

        /// <summary>
        /// Adds a switching ARMA model to the workspace.
        /// </summary>
        /// <param name="para1">Don't care.</param>
        /// <param name="para2">Don't care.</param>
        public void MenuCall2(object para1, EventArgs para2)
        {

            SwitchingARMAModel model = new SwitchingARMAModel();
            shell.DropIntoWorkspace(model);
        }

        /// <summary>
        /// Asks for the number of non-zero correlations and adds an ACF model
        /// to the workspace.
        /// </summary>
        /// <param name="para1">Don't care.</param>
        /// <param name="para2">Don't care.</param>
        public void MenuCall3(object para1, EventArgs para2)
        {
            const string desc1 = "Number of Non-Zero Correlations";

            OrderSelectForm input = new OrderSelectForm(1,
                                            desc1);

            if (input.ShowDialog() == DialogResult.OK)
            {
                ACFModel model = new ACFModel(input.AROrder);
                shell.DropIntoWorkspace(model);
            }
            input.Dispose();

        }

        #endregion

    }



    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ExamplePlugin.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap switcharma {
            get {
                object obj = ResourceManager.GetObject("switcharma", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
