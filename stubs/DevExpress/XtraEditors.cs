// Stand-in for the commercial DevExpress XtraEditors package, which no registry serves:
// plain Windows Forms controls with only the members that fmMain uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.Utils
{
    public enum HorzAlignment
    {
        Default,
        Center
    };
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode
    {
        Default,
        None
    };

    public class XtraForm : Form
    {
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject(this, a => TextAlign = a);
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject(this, a => TextAlign = a);
        }

        public AppearanceObject Appearance { get; private set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; }
            set { AutoSize = value != LabelAutoSizeMode.None; }
        }
    }

    public class MemoEdit : TextBox
    {
        public MemoEdit()
        {
            Multiline = true;
            Properties = new MemoEditProperties();
        }

        public MemoEditProperties Properties { get; private set; }
    }

    public class MemoEditProperties : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class AppearanceObject
    {
        public AppearanceObject(Control owner, Action<ContentAlignment> align)
        {
            this.owner = owner;
            Options = new AppearanceOptions();
            TextOptions = new TextOptions(align);
        }

        public Font Font
        {
            get { return owner.Font; }
            set { owner.Font = value; }
        }

        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }

        private readonly Control owner;
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class TextOptions
    {
        public TextOptions(Action<ContentAlignment> align)
        {
            this.align = align;
        }

        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set
            {
                hAlignment = value;
                // Unlike DevExpress, where HAlignment sets only the horizontal placement and
                // Default keeps the control's own alignment, this stub rewrites the whole
                // TextAlign: Center gives MiddleCenter and anything else gives MiddleLeft.
                align(value == HorzAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft);
            }
        }

        private HorzAlignment hAlignment;
        private readonly Action<ContentAlignment> align;
    }
}
