// Stand-in for DevExpress's LookUpEdit (DevExpress is not served here): a Windows Forms ComboBox
// that lists the rows of the DataTable it is bound to, one column of each row beside the other,
// and raises Closed, EditValueChanging and, with ValidateOnEnterKey, Validated on Enter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum PopupCloseMode { Normal, Cancel }

    public class LookUpEdit : ComboBox
    {
        private bool picked;

        public LookUpEdit()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            Properties = new RepositoryItemLookUpEdit(this);
        }

        public RepositoryItemLookUpEdit Properties { get; }
        public Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public event ClosedEventHandler Closed;
        public event ChangingEventHandler EditValueChanging;

        protected override void OnDropDown(EventArgs e)
        {
            BeginUpdate();
            Items.Clear();
            Items.AddRange(Properties.Rows().ToArray());
            EndUpdate();
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0) return;
            var row = (DataRowView)Items[e.Index];
            int width = e.Bounds.Width / Properties.Columns.Count;
            for (int i = 0; i < Properties.Columns.Count; i++)
                TextRenderer.DrawText(e.Graphics, row[Properties.Columns[i].FieldName].ToString(), e.Font,
                    new Rectangle(e.Bounds.X + i * width, e.Bounds.Y, width, e.Bounds.Height), e.ForeColor,
                    TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (Properties.ImmediatePopup && !char.IsControl(e.KeyChar) && !DroppedDown)
                DroppedDown = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && Properties.ValidateOnEnterKey)
                OnValidated(EventArgs.Empty);
        }

        // Windows Forms validates the control that focus leaves whatever its own CausesValidation,
        // as DevExpress editors are; Mono only when it is true, so this editor does it there.
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (!CausesValidation)
                OnValidated(EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            EditValueChanging?.Invoke(this, new ChangingEventArgs());
            base.OnTextChanged(e);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            picked = true;
            base.OnSelectionChangeCommitted(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            Closed?.Invoke(this, new ClosedEventArgs(picked ? PopupCloseMode.Normal : PopupCloseMode.Cancel));
            picked = false;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEdit : ISupportInitialize
    {
        private readonly LookUpEdit edit;

        public RepositoryItemLookUpEdit(LookUpEdit edit) { this.edit = edit; }

        public object DataSource { get; set; }
        public string DisplayMember { get { return edit.DisplayMember; } set { edit.DisplayMember = value; } }
        public string ValueMember { get; set; }
        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public int DropDownRows { get { return edit.MaxDropDownItems; } set { edit.MaxDropDownItems = value; } }
        public bool ImmediatePopup { get; set; }
        public bool ValidateOnEnterKey { get; set; }
        public TextEditStyles TextEditStyle { get; set; }
        public BestFitMode BestFitMode { get; set; }
        /// <summary>
        /// NullText, PopupSizeable, ShowFooter and BestFitMode are only stored in this stub and
        /// never read. DevExpress uses them to draw the empty editor and to shape and size the
        /// popup.
        /// </summary>
        public string NullText { get; set; }
        public bool PopupSizeable { get; set; }
        public bool ShowFooter { get; set; }
        public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();

        public object GetDataSourceRowByDisplayValue(object value)
        {
            return Rows().FirstOrDefault(row => Equals(row[DisplayMember], value));
        }

        internal IEnumerable<DataRowView> Rows()
        {
            return ((DataTable)DataSource).DefaultView.Cast<DataRowView>();
        }

        /// <summary>
        /// BeginInit and EndInit do nothing here. DevExpress uses this pair to hold back applying
        /// property changes until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph }
    public enum BestFitMode { Smart }
    public enum TextEditStyles { Standard }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { }
    }

    public class LookUpColumnInfo
    {
        /// <summary>
        /// The caption is dropped here, so the popup draws no column headers. In DevExpress the
        /// caption labels the column's header.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; }
        public string FieldName { get; }
    }

    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
        public PopupCloseMode CloseMode { get; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class ChangingEventArgs : EventArgs { }
}
