/*
 * Draws a vertical list of strings, one per line, and highlights the entry under the mouse. Each
 * paint records a hit rectangle per string in boxes. Mouse moves and clicks look up the pointer in
 * those rectangles to update SelectedIndex, and a click raises the selection event with that
 * index. GetPixelSize measures the same layout so a host can size the control to fit.
 */
namespace ExtraControlLibrary.Forms {
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows.Forms;
   using System.Drawing;

   public partial class TextLister : UserControl {
      List<string> stringList;
      /// <summary>
      /// Left and top margins in pixels, used both when drawing and when GetPixelSize computes the
      /// size.
      /// </summary>
      int xOffset = 8;
      int yOffset = 10;
      public int SelectedIndex;
      /// <summary>
      /// Stays null until the first paint with a non-null list, so hit-testing finds nothing before
      /// then.
      /// </summary>
      List<Rectangle> boxes = null;


      // the strings
      public List<string> StringList {
         get { return this.stringList; }
         // Setting the list repaints at once, which also rebuilds the hit boxes.
         set { this.stringList = value; this.Refresh(); }
      }


      public TextLister(List<string> theList) {
         this.InitializeComponent();
         this.StringList = theList;
         this.SelectedIndex = 0;
      }

      public TextLister() {
         this.InitializeComponent();
         // A value of -1 means no line is highlighted.
         this.SelectedIndex = -1;
      }

      protected override void OnPaint(PaintEventArgs e) {
         base.OnPaint(e);
         Graphics g = e.Graphics;

         if (this.StringList == null) { return; };

         using (Font f = SystemFonts.DefaultFont) {
            int lineHeight = f.Height + 1;
            this.boxes = new List<Rectangle>();
            for (int i = 0; i < this.StringList.Count; i++) {
               Size bSize = g.MeasureString(this.StringList[i], f).ToSize();
               Rectangle thisB = new Rectangle(this.xOffset - 2, this.yOffset - 2 + (i * lineHeight), bSize.Width + 4, bSize.Height + 4);
               this.boxes.Add(thisB);
               if (this.SelectedIndex == i) {
                  g.FillRectangle(SystemBrushes.MenuHighlight, thisB);
               }

               g.DrawString(this.StringList[i], f, Brushes.Black, this.xOffset, lineHeight * i + this.yOffset);
            }
         }
      }

      /// <summary>get the size required to show all strings
      /// </summary>
      public Size GetPixelSize() {
         Size ret = new Size(0, 0);
         Graphics g = this.CreateGraphics();
         if (this.StringList == null) { g.Dispose(); return ret; };
         Font f = SystemFonts.DefaultFont;
         try {
            int lineHeight = f.Height + 1;
            int maxWidth = 0;
            for (int i = 0; i < this.StringList.Count; i++) {
               Size bSize = g.MeasureString(this.StringList[i], f).ToSize();
               if (bSize.Width > maxWidth) { maxWidth = bSize.Width; };
            }

            // The width adds both margins plus the 4-pixel box padding; for example, maxWidth 50
            // gives 4 + 16 + 50 = 70.
            ret = new Size(4 + 2 * this.xOffset + maxWidth, lineHeight * this.StringList.Count + 2 * this.yOffset + 4);
         } finally {
            if (f != null) { f.Dispose(); }
            g.Dispose();
         }
         return ret;
      }

      // returns index of box found or -1
      private int FoundBox(Point location) {
         int retVal = -1;
         if (this.boxes == null) { return retVal; }
         for (int i = 0; i < this.boxes.Count; i++) {
            // The loop keeps going after a match, so if boxes overlap, the highest index
            // containing the point is returned.
            if (this.boxes[i].Contains(location)) { retVal = i; }
         }
         return retVal;
      }

      private void TextLister_MouseMove(object sender, MouseEventArgs e) {
         // next, which one?
         int foundB = this.FoundBox(e.Location);
         // Moving over empty space keeps the last highlight rather than clearing it.
         if (foundB != -1) {
            if (this.SelectedIndex != foundB) {
               this.SelectedIndex = foundB;
               this.Refresh();
            }
         }
      }
      private void TextLister_MouseEnter(object sender, EventArgs e) {
      }

      private void TextLister_MouseClick(object sender, MouseEventArgs e) {
         // next, which one?
         this.SelectedIndex = this.FoundBox(e.Location);

         SelectionEventArgs args = new SelectionEventArgs();
         args.selectedIndex = this.SelectedIndex;
         
         OnSelectionEvent(args);
      }

      protected virtual void OnSelectionEvent(SelectionEventArgs sea) {
         // Handlers receive this control as the sender.
         if (selectionHandler != null) { 
            selectionHandler(this, sea); 
         }
      }

   }
}
