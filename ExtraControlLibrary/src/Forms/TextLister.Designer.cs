namespace ExtraControlLibrary.Forms {
   /// <summary>text list that highlights the line under the mouse
   /// </summary>
   public partial class TextLister : System.Windows.Forms.UserControl {

      #region Event Code
      /// <summary>Delegate for selection made
      /// </summary>
      public delegate void OnSelection(object sender, SelectionEventArgs e);

      /// <summary>arguments that are returned to the interpreter when the selection is made
      /// </summary>
      public class SelectionEventArgs : System.EventArgs {
         /// <summary>the index selected
         /// </summary>
         public int selectedIndex;
      }


      private OnSelection selectionHandler;

      /// <summary>allow interpreter to tie into a select (updates list selection) event
      /// </summary>
      public event OnSelection SelectionEvent {
         add { selectionHandler += value; }
         remove { selectionHandler -= value; }
      }
      #endregion

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing) {
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         this.SuspendLayout();
         // 
         // TextLister
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Name = "TextLister";
         this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TextLister_MouseMove);
         this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TextLister_MouseClick);
         this.MouseEnter += new System.EventHandler(this.TextLister_MouseEnter);
         this.ResumeLayout(false);

      }
      #endregion
   }
}
