/*
 * Holds the list control's appearance and behavior properties, plus the private hooks the Windows
 * Forms designer uses to reset them and to decide whether to save them. Most appearance setters
 * follow one pattern. They return early when the value is unchanged, store it, mark affected
 * elements invalid, call Invalidate with a level that says how much must be recomputed, and then
 * call RefreshView. Color-only changes ask for level None with just the Draw flag. Changes that
 * move or resize elements ask for MeasureElements, MeasureContent or Setup together with Position
 * and Draw. Several font and color properties store null or Color.Empty to mean "use the
 * fallback", and their getters resolve that fallback on every read.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Security.Permissions;

namespace ComponentOwl.BetterListView
    {
    /// <summary>
    /// Ultimate ListView control replacement
    /// </summary>
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>
        {
        /// <summary>
        /// Sets the mouse pointer for the given kind. SizeAll, VSplit and Custom assign the
        /// control's Cursor property, so that pointer stays until Cursor is assigned again. Hand
        /// instead loads a cursor by numeric id through native calls and sets it directly, leaving
        /// the Cursor property as it was. A kind not listed in the switch changes nothing.
        /// </summary>
        private void ApplyCursor(ViewKind kind)
            {
            switch (kind)
                {
                case ViewKind.SizeAll:
                    Cursor = Cursors.SizeAll;
                break;

                case ViewKind.VSplit:
                    Cursor = Cursors.VSplit;
                break;

                case ViewKind.Custom:
                    Cursor = m_CustomCursor;
                break;

                case ViewKind.Hand:
                    // Passing 0 as the first argument makes LoadCursor take a predefined system
                    // cursor rather than one from a module's resources. The returned handle goes
                    // straight into SetCursor without being stored.
                    NativeMethods.SetCursor(NativeMethods.LoadCursor(0, 32649));
                break;
                }
            }

        #region Properties

        #region Accessibility

        #region AccessibleDefaultActionDescription (Accessibility)

        /// <summary>
        /// A description of the action of a control.
        /// </summary>
        [DefaultValue("")]
        [System.ComponentModel.Category("Accessibility")]
        public new string AccessibleDefaultActionDescription
            {
            // The property is redeclared with new only to attach DefaultValue and Category
            // attributes. Both accessors pass straight through to the base control, so the value
            // lives there.
            get { return base.AccessibleDefaultActionDescription; }
            set { base.AccessibleDefaultActionDescription = value; }
            }

        #endregion

        #region AccessibleDescription (Accessibility)

        /// <summary>
        /// A description of the user interface (UI) that is rendered by a control. This member is used by client applications.
        /// </summary>
        [DefaultValue("List Control")]
        [System.ComponentModel.Category("Accessibility")]
        public new string AccessibleDescription
            {
            // The DefaultValue of "List Control" lets the designer skip writing this text when it
            // matches. Storage stays in the base control.
            get { return base.AccessibleDescription; }
            set { base.AccessibleDescription = value; }
            }

        #endregion

        #region AccessibleName (Accessibility)

        /// <summary>
        /// A name for the user interface (UI) that is rendered by a control. This member is used by client applications.
        /// </summary>
        [DefaultValue("BetterListView")]
        [System.ComponentModel.Category("Accessibility")]
        public new string AccessibleName
            {
            // Like the other accessibility properties, this adds designer attributes and delegates
            // storage to the base. A name equal to "BetterListView" is not written by the
            // designer.
            get { return base.AccessibleName; }
            set { base.AccessibleName = value; }
            }

        #endregion

        #region AccessibleRole (Accessibility)

        /// <summary>
        /// The accessible role of a control.
        /// </summary>
        [DefaultValue(AccessibleRole.List)]
        [System.ComponentModel.Category("Accessibility")]
        public new AccessibleRole AccessibleRole
            {
            // The AccessibleRole.List default only affects designer serialization. Reads and
            // writes go to the base control's own AccessibleRole.
            get { return base.AccessibleRole; }
            set { base.AccessibleRole = value; }
            }

        #endregion

        #endregion

        #region BackgroundImageAlignment (Appearance)


        /// <summary>
        /// Background image alignment; works with BackgroundImageLayout.None
        /// </summary>
        [Category("Appearance")]
        [Description("Background image alignment; works with BackgroundImageLayout.None")]
        public ContentAlignment BackgroundImageAlignment
            {
            // Returns the stored alignment. ResetBackgroundImageAlignment and
            // ShouldSerializeBackgroundImageAlignment both treat BottomRight as the default.
            get
                {
                return m_BackgroundImageAlignment;
                }
            // Alignment only moves the background image and sizes no element, so level None with
            // the Draw flag is enough. The early return stops repeated assignments of the same
            // value from forcing a repaint.
            set
                {
                /// Make sure this is a different value
                if (m_BackgroundImageAlignment == value)
                    return;

                /// Set new value
                m_BackgroundImageAlignment = value;

                /// Refresh display
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion

        #region BackgroundImageLayout (Appearance)


        /// <summary>
        /// Background image layout
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the background image layout as defined in the System.Windows.Forms.ImageLayout enumeration.")]
        public override ImageLayout BackgroundImageLayout
            {
            // Overrides the base property only so that a change also redraws the list. Reads come
            // straight from the base.
            get
                {
                return base.BackgroundImageLayout;
                }
            // The base value is written before Invalidate so the repaint that follows uses the new
            // layout. An equal value returns without touching the base or repainting.
            set
                {
                /// Make sure this is a different layout
                if (base.BackgroundImageLayout == value)
                    return;

                /// Set new layout
                base.BackgroundImageLayout = value;

                /// Refresh display
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion

        #region BackgroundImageOpacity (Appearance)


        /// <summary>
        /// Background image opacity
        /// </summary>
        [Category("Appearance")]
        [Description("Background image opacity")]
        public byte BackgroundImageOpacity
            {
            // A byte, so the range is 0 to 255. ShouldSerializeBackgroundImageOpacity treats 255
            // as the default and does not save it.
            get
                {
                return m_BackgroundImageOpacity;
                }
            // Opacity changes only how the image is blended during painting, so only a Draw
            // invalidation is requested.
            set
                {
                /// Make sure this is a different value
                if (m_BackgroundImageOpacity == value)
                    return;

                /// Set new value
                m_BackgroundImageOpacity = value;

                /// Refresh display
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion
        
        #region CheckBoxes (Appearance)
        
        /// <summary>
        /// Display of the check boxes
        /// </summary>
        [Category("Appearance")]
        [Description("Display of the check boxes")]
        public BetterListViewCheckBoxes CheckBoxes
            {
            // Returns the stored check-box display mode. Hide is the designer default used by
            // ResetCheckBoxes and ShouldSerializeCheckBoxes.
            get
                {
                return m_CheckBoxes;
                }
            // Showing or hiding check boxes changes the space each item needs. So every item is
            // marked invalid and the list is re-measured at MeasureElements level with Position
            // and Draw, not just repainted.
            set
                {
                /// Make sure it is a different value
                if (m_CheckBoxes == value)
                    return;

                /// Set new value
                m_CheckBoxes = value;

                /// If two-state is selected change all 'indeterminate' states to be 'unchecked'
                if (value == BetterListViewCheckBoxes.TwoState)
                    {
                    // Only a switch to TwoState rewrites check states, because an Indeterminate
                    // item would otherwise keep a state two-state boxes cannot show. Each
                    // converted item is changed with mode UserCode. Items already Checked or
                    // Unchecked are left alone. Switching to any other mode keeps all states.
                    foreach (BetterListViewItem Item in this.Items)
                        if (Item.checkState == CheckState.Indeterminate)
                            Item.SetCheckStateInternal(CheckState.Unchecked, BetterListViewCheckStateChangeMode.UserCode, false);
                    }

                /// Invalidate all elements
                foreach (BetterListViewItem Item in this)
                    ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion

        #region CheckBoxesAlign (Appearance)

        /// <summary>
        /// Keep items with hidden check box aligned the same way as items with visible check box
        /// </summary>
        [DefaultValue(true)]
        [Description("Keep items with hidden check box aligned the same way as items with visible check box")]
        [Category("Appearance")]
        public bool CheckBoxesAlign
            {
            // Returns whether items with a hidden check box keep the same indent as items that
            // show one. The designer default is true.
            get
                {
                return m_CheckBoxesAlign;
                }
            // Alignment changes where item content starts, so the setter re-measures in the same
            // way as the CheckBoxes setter: it invalidates each item and then asks for
            // MeasureElements with Position and Draw.
            set
                {
                /// Make sure it is a different value
                if (m_CheckBoxesAlign == value)
                    return;

                /// Set new value
                m_CheckBoxesAlign = value;

                /// Invalidate all elements
                foreach (BetterListViewItem Item in this)
                    ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion
            
        #region ColorColumnResizeLine (Appearance)

        /// <summary>
        /// Color of the column resizing line
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the column resizing line")]
        public Color ColorColumnResizeLine
            {
            // Returns the stored resize-line color, which the setter keeps from ever being
            // Color.Empty.
            get { return m_ColorResizeLine; }
            // Color.Empty is replaced by DefaultColorResizeLine. This setter does no equality
            // check and requests no Invalidate or RefreshView.
            set { m_ColorResizeLine = value.IsEmpty ? DefaultColorResizeLine : value; }
            }

        #endregion

        #region ColorGridLines (Appearance)
        
        /// <summary>
        /// Color of the grid lines
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the grid lines")]
        public Color ColorGridLines
            {
            // Returns the stored grid-line color. The setter maps Color.Empty to
            // DefaultColorGridLines, so the stored value is never Empty.
            get
                {
                return m_ColorGridLines;
                }
            // The equality test uses the value as passed, before Empty is mapped to the default.
            // Example: with the default already stored, assigning Color.Empty does not match, so
            // the default is stored again and a redraw is requested.
            set
                {
                /// Make sure it is a different value
                if (m_ColorGridLines == value)
                    return;

                /// Set new value
                m_ColorGridLines = value.IsEmpty ? DefaultColorGridLines : value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
        #endregion
        
        #region ColorInsertionMark (Appearance)
        /// <summary>
        /// Color of the insertion mark (column headers)
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the insertion mark (column headers)")]
        public Color ColorInsertionMark
            {
                // Returns the insertion-mark color. It falls back to the color of
                // BetterListViewInsertionMark.Empty when Color.Empty is assigned.
                get
                {
                    return this.m_ColorInsertionMark;
                }
                // Maps Color.Empty to BetterListViewInsertionMark.Empty.Color, the same value used
                // by ResetColorInsertionMark and ShouldSerializeColorInsertionMark. This setter
                // requests no Invalidate or RefreshView.
                set
                {
                    if (this.m_ColorInsertionMark == value)
                        return;

                    /// Set new value
                    m_ColorInsertionMark = value.IsEmpty ? BetterListViewInsertionMark.Empty.Color : value;
                }
            }

        #endregion
        
        #region ColorSearchHighlight (Appearance)
        
        /// <summary>
        /// Color of the label highlight rectangle.
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the label highlight rectangle.")]
        public Color ColorSearchHighlight
            {
            // Returns the fill color of the search highlight rectangle. It is never Color.Empty
            // because the setter substitutes DefaultColorSearchHighlight.
            get
                {
                return m_ColorSearchHighlight;
                }
            // Only the fill color changes, so a Draw invalidation is enough. As with the other
            // color setters, the early return compares against the value before Empty is mapped to
            // the default.
            set
                {
                /// Make sure it is a different value
                if (m_ColorSearchHighlight == value)
                    return;

                /// Set new value
                m_ColorSearchHighlight = value.IsEmpty ? DefaultColorSearchHighlight : value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion
        
        #region ColorSearchHighlightBorder (Appearance)
        
        /// <summary>
        /// Color of the label highlight rectangle border.
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the label highlight rectangle border.")]
        public Color ColorSearchHighlightBorder
            {
            // Returns the border color of the search highlight rectangle.
            // DefaultColorSearchHighlightBorder stands in for Color.Empty.
            get
                {
                return m_ColorSearchHighlightBorder;
                }
            // Same pattern as ColorSearchHighlight: the early return is followed by the
            // Empty-to-default mapping and a Draw-only refresh.
            set
                {
                /// Make sure it is a different value
                if (m_ColorSearchHighlightBorder == value)
                    return;

                /// Set new value
                m_ColorSearchHighlightBorder = value.IsEmpty ? DefaultColorSearchHighlightBorder : value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion

        #region ColorSearchHighlightText (Appearance)
        
        /// <summary>
        /// Color of the label text within highlight rectangle.
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the label text within highlight rectangle.")]
        public Color ColorSearchHighlightText
            {
            // Returns the text color used inside the search highlight rectangle.
            // DefaultColorSearchHighlightText stands in for Color.Empty.
            get
                {
                return m_ColorSearchHighlightText;
                }
            // The text color does not change the text's measured size, so layout is kept and only
            // a repaint is requested.
            set
                {
                /// Make sure it is a different value
                if (m_ColorSearchHighlightText == value)
                    return;

                /// Set new value
                m_ColorSearchHighlightText = value.IsEmpty ? DefaultColorSearchHighlightText : value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion

        #region ColorSortedColumn (Appearance)
        
        /// <summary>
        /// Color of the sorted column background
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the sorted column background")]
        public Color ColorSortedColumn
            {
            // Returns the background color of a sorted column. How widely it applies is chosen by
            // SortedColumnsRowsHighlight.
            get
                {
                return m_ColorSortedColumn;
                }
            // Maps Color.Empty to DefaultColorSortedColumn and repaints without re-measuring.
            set
                {
                /// Make sure it is a different value
                if (m_ColorSortedColumn == value)
                    return;

                /// Set new value
                m_ColorSortedColumn = value.IsEmpty ? DefaultColorSortedColumn : value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion

        #region ColumnHeaderDisplayMode (Appearance)

        /// <summary>
        /// Internal and without designer attributes, so the property grid does not show it.
        /// </summary>
        internal BetterListViewColumnHeaderDisplayMode ColumnHeaderDisplayMode
            {
            // Returns the stored column-header display mode.
            get
                {
                return m_ColumnHeaderDisplayMode;
                }
            // A change invalidates every item and uses the Setup invalidation level, the same
            // level the View setter uses, together with Position and Draw.
            set
                {
                /// Make sure it is a different value
                if (m_ColumnHeaderDisplayMode == value)
                    return;

                /// Set new value
                m_ColumnHeaderDisplayMode = value;

                /// Invalidate all items
                foreach (BetterListViewItem Item in this)
                    ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion
        
        #region FontColumns (Appearance)
        
        /// <summary>
        /// Font of column headers texts
        /// </summary>
        [Category("Appearance")]
        [Description("Font of column headers texts")]
        public Font FontColumns
            {
                // A null field means "follow the control's Font". Example: if FontColumns was
                // never set and Font becomes bold, headers report the bold font with no further
                // assignment.
                get
                {
                    if (this.m_FontColumns != null)
                        return this.m_FontColumns;
                    else
                        return this.Font;
                }
                // The comparison is by reference. A new Font instance with the same family, size
                // and style still counts as a change and raises OnFontChanged. The control's
                // font-changed notification is reused here rather than invalidating directly.
                set
                {
                    if (object.ReferenceEquals(this.m_FontColumns, value))
                        return;

                    /// Set new value
                    this.m_FontColumns = value;

                    /// Raise font change
                    this.OnFontChanged(EventArgs.Empty);
                }
            }
            
        #endregion

        #region FontGroups (Appearance)
        
        /// <summary>
        /// Font of group texts
        /// </summary>
        [Category("Appearance")]
        [Description("Font of group texts")]
        public Font FontGroups
            {
            // A null field falls back to BetterListViewGroup.DefaultFont, not to the control's
            // Font as FontColumns does.
            get
                {
                /// Return font
                if (m_FontGroups != null)
                    return m_FontGroups;
                else
                    return BetterListViewGroup.DefaultFont;
                }
            // Same reference check and OnFontChanged notification as FontColumns. Assigning null
            // here returns the getter to the group default.
            set
                {
                if (object.ReferenceEquals(m_FontGroups, value))
                    return;

                /// Set new value
                m_FontGroups = value;

                /// Raise font change
                this.OnFontChanged(EventArgs.Empty);
                }
            }
            
        #endregion

        #region FontItems (Appearance)
        
        /// <summary>
        /// Font of item texts
        /// </summary>
        [Category("Appearance")]
        [Description("Font of item texts")]
        public override Font FontItems
            {
            // Item font storage and checks live in the base class. This override only adds the
            // sub-item refresh below.
            get
                {
                return base.FontItems;
                }
            // The sub-item loop runs after every assignment, including one the base ignores as
            // unchanged, because no comparison is made in this override. Each Update call covers
            // every sub-item of every item, so the cost grows with the item count times the column
            // count.
            set
                {
                /// Set new font (base does all checking)
                base.FontItems = value;

                /// Mark text layouts as invalid
                foreach (BetterListViewItem Item in this)
                    foreach (BetterListViewSubItem Subitem in Item.SubItems)
                        Subitem.Update();
                }
            }
            
        #endregion
        
        #region ForeColorColumns (Appearance)
        
        /// <summary>
        /// Foreground color of column headers texts
        /// </summary>
        [Category("Appearance")]
        [Description("Foreground color of column headers texts")]
        public Color ForeColorColumns
            {
            // Color.Empty in the field means "follow ForeColor". So header text follows later
            // ForeColor changes until an explicit color is set.
            get
                {
                if (!m_ForeColorColumns.IsEmpty)
                    return m_ForeColorColumns;
                else
                    return this.ForeColor;
                }
            // Assigning Color.Empty is allowed and restores the fallback to ForeColor. Any change
            // raises OnForeColorChanged rather than invalidating here.
            set
                {
                if (m_ForeColorColumns == value)
                    return;

                /// Set new value
                m_ForeColorColumns = value;

                /// Raise fore color change
                this.OnForeColorChanged(EventArgs.Empty);
                }
            }
            
        #endregion

        #region ForeColorGroups (Appearance)
        
        /// <summary>
        /// Foreground color of group texts
        /// </summary>
        [Category("Appearance")]
        [Description("Foreground color of group texts")]
        public Color ForeColorGroups
            {
            // Color.Empty in the field falls back to BetterListViewGroup.DefaultForeColor.
            get
                {
                if (!m_ForeColorGroups.IsEmpty)
                    return m_ForeColorGroups;
                else
                    return BetterListViewGroup.DefaultForeColor;
                }
            // Same pattern as ForeColorColumns: an equal value returns early, Empty restores the
            // fallback, and a change raises OnForeColorChanged.
            set
                {
                if (m_ForeColorGroups == value)
                    return;

                /// Set new value
                m_ForeColorGroups = value;

                /// Raise fore color change
                this.OnForeColorChanged(EventArgs.Empty);
                }
            }
            
        #endregion

        #region FullRowSelect (Appearance)
        
        /// <summary>
        /// Allow selection across all columns (Details view)
        /// </summary>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description("Allow selection across all columns (Details view)")]
        public bool FullRowSelect
            {
            // Returns the stored flag. The designer default is true.
            get
                {
                return m_FullRowSelect;
                }
            // The value is always stored, but items are re-measured and redrawn only in Details
            // view with columns visible. In any other view the change just waits in the field for
            // later layout passes to read.
            set
                {
                /// Make sure it is a different value
                if (m_FullRowSelect == value)
                    return;

                /// Set new value
                m_FullRowSelect = value;

                /// Invalidate all elements
                if (View == BetterListViewView.Details && ColumnsVisible)
                    {
                    foreach (BetterListViewItem Item in this)
                        ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                    Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                    }
                }
            }
            
        #endregion

        #region GridLines (Appearance)
        
        /// <summary>
        /// Show grid lines (Details view)
        /// </summary>
        [Category("Appearance")]
        [Description("Show grid lines (Details view)")]
        public BetterListViewGridLines GridLines
            {
            // Returns the stored grid-line mode. Vertical is the designer default used by
            // ResetGridLines and ShouldSerializeGridLines.
            get
                {
                return m_GridLines;
                }
            // Grid lines are drawn over existing cells without changing their size, so only a Draw
            // invalidation is requested.
            set
                {
                /// Make sure it is a different value
                if (m_GridLines == value)
                    return;

                /// Set new value
                m_GridLines = value;

                /// Refresh. No need for other invalidation because this only changes the draw behavior, doesn't affect size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion

        #region HScrollBarDisplayMode (Appearance)
        
        /// <summary>
        /// Display of the horizontal scroll bar
        /// </summary>
        [Category("Appearance")]
        [Description("Display of the horizontal scroll bar")]
        public BetterListViewScrollBarDisplayMode HScrollBarDisplayMode
            {
            // Returns how the horizontal scroll bar is shown. ShowIfNeeded is the designer
            // default.
            get
                {
                return m_HScrollBarDisplayMode;
                }
            // The scroll bar can change the space left for content, so Position and Draw are
            // always requested. The invalidation level depends on the current view.
            set
                {
                /// Make sure it is a different value
                if (m_HScrollBarDisplayMode == value)
                    return;

                /// Set new value
                m_HScrollBarDisplayMode = value;

                /// Invalidate all elements if we are using horizontal scrolling
                if (View == BetterListViewView.Details && useHScroll)
                    {
                    // In Details view with useHScroll set, item layout depends on the available
                    // width. So every item is invalidated and MeasureElements is used. Otherwise
                    // the lighter MeasureContent level is used, and RefreshView runs in both
                    // cases.
                    foreach (BetterListViewItem Item in this)
                        ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                    Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    }
                else
                    {
                    /// Update and refresh
                    Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    }

                /// Refresh display
                RefreshView();
                }
            }
            
        #endregion

        #region HScrollBarHeight (Appearance)
        
        /// <summary>
        /// Horizontal scroll bar height.
        /// </summary>
        [Category("Appearance")]
        [Description("Horizontal scroll bar height.")]
        public int HScrollBarHeight
            {
            // Returns the stored scroll-bar height in pixels. ResetHScrollBarHeight restores it
            // from the system metric.
            get
                {
                return m_HScrollBarHeight;
                }
            // The height must be positive, checked before the equality test, so 0 or a negative
            // value fails the requirement even when nothing would change. A change re-measures
            // content but does not invalidate individual items.
            set
                {
                /// Validate
                Assertions.Require(value > 0, "value must be greated then 0");

                /// Make sure it is a different value
                if (m_HScrollBarHeight == value)
                    return;

                /// Set new value
                m_HScrollBarHeight = value;

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion            

        #region ItemSpacing (Appearance)

        /// <summary>
        /// Internal spacing between items, with no designer attributes.
        /// </summary>
        internal int ItemSpacing
            {
            get
                {
                return m_ItemSpacing;
                }
            // The requirement accepts -1 or any value of 0 or more. Example: -1 and 4 pass, -2
            // fails. Items are invalidated and the view is refreshed only in Details view. In
            // other views the value is just stored.
            set
                {
                /// Validate
                Assertions.Require(value == -1 || value >= 0, EncodedStrings.Decode(48722));

                /// Do nothing if values are not different
                if (m_ItemSpacing == value)
                    return;

                /// Set new value
                m_ItemSpacing = value;

                /// Invalidate
                if (View == BetterListViewView.Details)
                    {
                    foreach (BetterListViewItem Item in this)
                        ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                    Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    RefreshView();
                    }
                }
            }

        #endregion

        #region SortedColumnsRowsHighlight (Appearance)

        /// <summary>
        /// Display mode of a sorted column; highlight color is specified by ColorSortedColumn property
        /// </summary>
        [Category("Appearance")]
        [Description("Display mode of a sorted column; highlight color is specified by ColorSortedColumn property")]
        public BetterListViewSortedColumnsRowsHighlight SortedColumnsRowsHighlight
            {
            // Returns how sorted-column highlighting is shown. ShowMultiColumnOnly is the designer
            // default.
            get
                {
                return m_SortedColumnsRowsHighlight;
                }
            // The mode only changes which cells get the sorted-column color, so a Draw-only
            // invalidation is requested.
            set
                {
                /// Make sure it is a different value
                if (m_SortedColumnsRowsHighlight == value)
                    return;

                /// Set new value
                m_SortedColumnsRowsHighlight = value;

                /// Refresh. No need for invalidation because this will and changes only the color, without affecting size
                Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }

        #endregion

        #region TileSize (Appearance)
        
        /// <summary>
        /// Size of the tiles shown in Tile view
        /// </summary>
        [Category("Appearance")]
        [Description("Size of the tiles shown in Tile view")]
        public Size TileSize
            {
            // Tile size is not stored in this class. It is read from the Tile layout object held
            // by m_ItemManager. The returned Size is a new struct on each read, so changing it
            // does not affect the tiles.
            get
                {
                BetterListViewLayoutItems itemArrange = m_ItemManager[BetterListViewViewInternal.Tile];
                return new Size(itemArrange.ItemWidth, itemArrange.ItemHeight);
                }
            set
                {
                // Returns early when both width and height already match. Example: assigning 216
                // by 48 when the layout already holds those numbers does nothing.
                BetterListViewLayoutItems itemArrange = m_ItemManager[BetterListViewViewInternal.Tile];
                if (itemArrange.ItemWidth == value.Width && itemArrange.ItemHeight == value.Height)
                    return;

                // Width and height are written between BeginUpdate and EndUpdate so both changes
                // are applied in one update. The finally block makes sure EndUpdate runs even if
                // an assignment throws.
                try
                    {
                    BeginUpdate();
                    itemArrange.ItemWidth = value.Width;
                    itemArrange.ItemHeight = value.Height;
                    }
                finally
                    {
                    EndUpdate();
                    }
                }
            }
            
        #endregion

        #region ToolTipInfo (Appearance)

        /// <summary>
        /// Returns BetterListViewToolTipInfo.Empty on every read. No tool-tip info is stored in
        /// this class.
        /// </summary>
        internal BetterListViewToolTipInfo ToolTipInfo
            {
            get { return BetterListViewToolTipInfo.Empty; }
            }

        #endregion
        
        #region View (Appearance)
        
        /// <summary>
        /// Way of displaying BetterListView items
        /// </summary>
        [Category("Appearance")]
        [Description("Way of displaying BetterListView items")]
        public BetterListViewView View
            {
            // Returns the current view. Details is the designer default.
            get
                {
                return m_View;
                }
            // A view switch touches every element, so the early return for an unchanged view
            // avoids a full re-setup. The old view is kept for the ViewChanged event arguments.
            set
                {
                /// Make sure we are switching into a different view
                if (m_View == value)
                    return;

                /// Store old value to be used after change
                BetterListViewView oldView = m_View;

                /// Set new value
                m_View = value;
                // m_View is updated before ApplyView so each item reads the new view while
                // adjusting itself.
                foreach (BetterListViewItem Item in this)
                    Item.ApplyView();

                /// New view means lots of refreshing and invalidation
                foreach (BetterListViewColumnHeader Header in this.Columns)
                    ((IBetterListViewStateElement)Header).ChangeState(ElementState.Invalidated);
                // Column headers, items, the default group and every group in Groups are all
                // marked invalid. Any of them may measure differently in the new view, and the
                // Setup level then rebuilds layout from scratch.
                foreach (BetterListViewItem Item in this)
                    ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);
                ((IBetterListViewStateElement)this.defaultGroup).ChangeState(ElementState.Invalidated);
                foreach (BetterListViewGroup Group in this.Groups)
                    ((IBetterListViewStateElement)Group).ChangeState(ElementState.Invalidated);

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);

                /// Reselect content and refresh
                SelectionSnapshot tempSelection = this.CurrentSelectionSnapshot;
                // The current selection is captured, and skipSelectionMaintenance is cleared
                // before CheckSelectedIndexChanged. This lets the check compare against the
                // snapshot and report any change with mode UserCode.
                skipSelectionMaintenance = false;
                // The view is refreshed before ViewChanged is raised, so handlers already see View
                // returning the new value along with the rebuilt layout.
                CheckSelectedIndexChanged(tempSelection, BetterListViewSelectionChangeMode.UserCode);

                /// Refresh display
                RefreshView();

                /// Fire event
                OnViewChanged(new BetterListViewViewChangedEventArgs(oldView, value));
                }
            }
            
        #endregion
        
        #region VScrollBarDisplayMode (Appearance)

        /// <summary>
        /// Display of the vertical scroll bar
        /// </summary>
        [Category("Appearance")]
        [Description("Display of the vertical scroll bar")]
        public BetterListViewScrollBarDisplayMode VScrollBarDisplayMode
            {
            // Returns how the vertical scroll bar is shown. ShowIfNeeded is the designer default.
            get
                {
                return m_VScrollBarDisplayMode;
                }
            // Follows the same branching as HScrollBarDisplayMode. Items are invalidated and
            // MeasureElements is used when the view is Details and useHScroll is set. Otherwise
            // MeasureContent is used.
            set
                {
                /// Make sure it is a different value
                if (m_VScrollBarDisplayMode == value)
                    return;

                /// Set new value
                m_VScrollBarDisplayMode = value;

                /// Invalidate all elements if we are using horizontal scrolling
                if (View == BetterListViewView.Details && this.useHScroll)
                    {
                    foreach (BetterListViewItem Item in this)
                        ((IBetterListViewStateElement)Item).ChangeState(ElementState.Invalidated);

                    Invalidate(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    }
                else
                    {
                    /// Update and refresh
                    Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                    }
                RefreshView();
                }
            }
            
        #endregion

        #region VScrollBarWidth (Appearance)
        
        /// <summary>
        /// Vertical scroll bar width.
        /// </summary>
        [Category("Appearance")]
        [Description("Vertical scroll bar width.")]
        public int VScrollBarWidth
            {
            // Returns the stored scroll-bar width in pixels. ResetVScrollBarWidth restores it from
            // the system metric.
            get
                {
                return m_VScrollBarWidth;
                }
            // The width must be positive before any comparison is made. A valid change re-measures
            // content with Position and Draw and leaves item states alone.
            set
                {
                /// Validate
                Assertions.Require(value > 0, "Value must be greated then 0");

                /// Make sure it is a different value
                if (m_VScrollBarWidth == value)
                    return;

                /// Set new value
                m_VScrollBarWidth = value;

                /// Update and refresh
                Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
                RefreshView();
                }
            }
            
        #endregion

        #endregion        
        #region Methods

        #region Design time serialization

        #region ResetBackgroundImageAlignment

        /// <summary>
        /// The designer finds private Reset and ShouldSerialize methods by name. This one goes
        /// through the property setter, so a change also repaints. BottomRight must match the check
        /// in ShouldSerializeBackgroundImageAlignment.
        /// </summary>
        private void ResetBackgroundImageAlignment()
            {
                BackgroundImageAlignment = ContentAlignment.BottomRight;
            }
            
        #endregion

        #region ResetCheckBoxes
        
        /// <summary>
        /// Goes through the CheckBoxes setter, so resetting to Hide also re-measures the items.
        /// </summary>
        private void ResetCheckBoxes()
            {
                CheckBoxes = BetterListViewCheckBoxes.Hide;
            }
            
        #endregion
        
        #region ResetColorColumnResizeLine

        /// <summary>
        /// Resets through the property. The setter accepts the default as is because it is not
        /// Empty.
        /// </summary>
        private void ResetColorColumnResizeLine()
            {
                ColorColumnResizeLine = DefaultColorResizeLine;
            }
            
        #endregion
        
        #region ResetColorGridLines
        
        /// <summary>
        /// Goes through the ColorGridLines setter, so a reset triggers a Draw-only refresh when the
        /// color actually changes.
        /// </summary>
        private void ResetColorGridLines()
            {
                ColorGridLines = DefaultColorGridLines;
            }
            
        #endregion

        #region ResetColorInsertionMark
        
        /// <summary>
        /// Uses the same fallback color that the setter substitutes for Color.Empty.
        /// </summary>
        private void ResetColorInsertionMark()
            {
                ColorInsertionMark = BetterListViewInsertionMark.Empty.Color;
            }

        #endregion

        #region ResetColorSearchHighlight
        
        /// <summary>
        /// Resetting through the setter keeps the redraw behavior of a normal assignment.
        /// </summary>
        private void ResetColorSearchHighlight()
            {
                ColorSearchHighlight = DefaultColorSearchHighlight;
            }
            
        #endregion
        
        #region ResetColorSearchHighlightBorder
        
        /// <summary>
        /// Restores DefaultColorSearchHighlightBorder through the setter, which repaints on change.
        /// </summary>
        private void ResetColorSearchHighlightBorder()
            {
                ColorSearchHighlightBorder = DefaultColorSearchHighlightBorder;
            }
            
        #endregion
        
        #region ResetColorSearchHighlightText
        
        /// <summary>
        /// Restores DefaultColorSearchHighlightText through the setter.
        /// </summary>
        private void ResetColorSearchHighlightText()
            {
                ColorSearchHighlightText = DefaultColorSearchHighlightText;
            }
            
        #endregion

        #region ResetColorSortedColumn
        
        /// <summary>
        /// Restores DefaultColorSortedColumn through the setter, which repaints on change.
        /// </summary>
        private void ResetColorSortedColumn()
            {
                ColorSortedColumn = DefaultColorSortedColumn;
            }

        #endregion

        #region ResetFontColumns
        
        /// <summary>
        /// Clears the field directly, without going through the setter. The getter then falls back
        /// to the control's Font, and ShouldSerializeFontColumns returns false.
        /// </summary>
        private void ResetFontColumns()
            {
            this.m_FontColumns = null;
            }
            
        #endregion

        #region ResetFontGroups
        
        /// <summary>
        /// Clears the field directly. The getter then returns BetterListViewGroup.DefaultFont, and
        /// ShouldSerializeFontGroups returns false.
        /// </summary>
        private void ResetFontGroups()
            {
            this.m_FontGroups = null;
            }

        #endregion
        
        #region ResetFontItems
        
        /// <summary>
        /// Pairs with ShouldSerializeFontItems, which reads the same base-class field by name. The
        /// two must keep using the same field name.
        /// </summary>
        private void ResetFontItems()
            {
            // The item font backing field is private in BetterListViewBase and is reached by
            // reflection. Setting it to null restores the base's fallback font.
            // The field is looked up by the name "fontItems". If that field is renamed, GetField
            // returns null and the next line throws.
            FieldInfo field = typeof(BetterListViewBase).GetField("fontItems", BindingFlags.NonPublic | BindingFlags.Instance);
            field.SetValue(this, null);
            }
            
        #endregion

        #region ResetForeColorColumns

        /// <summary>
        /// Setting Color.Empty makes ForeColorColumns follow ForeColor again. This writes the field
        /// directly, not through the setter.
        /// </summary>
        private void ResetForeColorColumns()
            {
            m_ForeColorColumns = Color.Empty;
            }
            
        #endregion
        
        #region ResetForeColorGroups

        /// <summary>
        /// Setting Color.Empty makes ForeColorGroups return BetterListViewGroup.DefaultForeColor
        /// again.
        /// </summary>
        private void ResetForeColorGroups()
            {
            m_ForeColorGroups = Color.Empty;
            }
            
        #endregion
        
        #region ResetGridLines
        
        /// <summary>
        /// Vertical must stay in step with the default tested in ShouldSerializeGridLines.
        /// </summary>
        private void ResetGridLines()
            {
                this.GridLines = BetterListViewGridLines.Vertical;
            }
            
        #endregion

        #region ResetHScrollBarDisplayMode
        
        /// <summary>
        /// Restores ShowIfNeeded through the setter, so the scroll bar layout is recomputed.
        /// </summary>
        private void ResetHScrollBarDisplayMode()
            {
                HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
            }
            
        #endregion

        #region ResetHScrollBarHeight
        
        /// <summary>
        /// Uses the system scroll-bar height at the moment of the reset, so the result depends on
        /// the machine's settings.
        /// </summary>
        private void ResetHScrollBarHeight()
            {
                HScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
            }
            
        #endregion

        #region ResetSortedColumnsRowsHighlight
        
        /// <summary>
        /// Restores ShowMultiColumnOnly, the default tested in
        /// ShouldSerializeSortedColumnsRowsHighlight.
        /// </summary>
        private void ResetSortedColumnsRowsHighlight()
            {
                SortedColumnsRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly;
            }
            
        #endregion

        #region ResetTileSize
        
        /// <summary>
        /// Goes through the TileSize setter, so the reset is applied inside BeginUpdate and
        /// EndUpdate. 216 by 48 must match ShouldSerializeTileSize.
        /// </summary>
        private void ResetTileSize()
            {
                TileSize = new Size(216, 48);
            }
            
        #endregion
        
        #region ResetView
        
        /// <summary>
        /// Goes through the View setter. Resetting from another view therefore runs the full
        /// re-setup, selection check and ViewChanged event.
        /// </summary>
        private void ResetView()
            {
                this.View = BetterListViewView.Details;
            }
            
        #endregion

        #region ResetVScrollBarDisplayMode
        
        /// <summary>
        /// Restores ShowIfNeeded through the setter.
        /// </summary>
        private void ResetVScrollBarDisplayMode()
            {
                VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
            }
            
        #endregion

        #region ResetVScrollBarWidth
        
        private void ResetVScrollBarWidth()
            {
                // Uses the current system scroll-bar width, the same value
                // ShouldSerializeVScrollBarWidth compares against.
                VScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            }
            

        #endregion
        
        #region ShouldSerializeBackgroundImageAlignment

        private bool ShouldSerializeBackgroundImageAlignment()
            {
                // The designer writes the alignment only when it differs from BottomRight.
                return !(BackgroundImageAlignment == ContentAlignment.BottomRight);
            }
            
        #endregion

        #region ShouldSerializeBackgroundImageOpacity

        private bool ShouldSerializeBackgroundImageOpacity()
            {
                // 255 is treated as the default opacity. Any other value from 0 to 254 is saved.
                return !(this.BackgroundImageOpacity == 255);
            }
            
        #endregion

        #region ShouldSerializeCheckBoxes
        
        private bool ShouldSerializeCheckBoxes()
            {
                // Only a mode other than Hide is written by the designer.
                return !(CheckBoxes == BetterListViewCheckBoxes.Hide);
            }
            
        #endregion
        
        #region ShouldSerializeColorColumnResizeLine

        private bool ShouldSerializeColorColumnResizeLine()
            {
                // The setter never stores Empty, so this compares two real colors.
                return ColorColumnResizeLine != DefaultColorResizeLine;
            }
            
        #endregion
        
        #region ShouldSerializeColorGridLines
        
        private bool ShouldSerializeColorGridLines()
            {
                // Saved only when the stored grid color differs from DefaultColorGridLines.
                return ColorGridLines != DefaultColorGridLines;
            }
            
        #endregion

        #region ShouldSerializeColorInsertionMark
        
        private bool ShouldSerializeColorInsertionMark()
            {
                // Compares against the insertion-mark fallback color used by the setter and reset.
                return ColorInsertionMark != BetterListViewInsertionMark.Empty.Color;
            }
            
        #endregion

        #region ShouldSerializeColorSearchHighlight
        
        private bool ShouldSerializeColorSearchHighlight()
            {
                // Saved only when the highlight fill differs from DefaultColorSearchHighlight.
                return ColorSearchHighlight != DefaultColorSearchHighlight;
            }
            
        #endregion
        
        #region ShouldSerializeColorSearchHighlightBorder
        
        private bool ShouldSerializeColorSearchHighlightBorder()
            {
                // Saved only when the highlight border differs from
                // DefaultColorSearchHighlightBorder.
                return ColorSearchHighlightBorder != DefaultColorSearchHighlightBorder;
            }
            
        #endregion
        
        #region ShouldSerializeColorSearchHighlightText
        
        private bool ShouldSerializeColorSearchHighlightText()
            {
                // Saved only when the highlight text color differs from
                // DefaultColorSearchHighlightText.
                return ColorSearchHighlightText != DefaultColorSearchHighlightText;
            }
            
        #endregion

        #region ShouldSerializeColorSortedColumn
        
        private bool ShouldSerializeColorSortedColumn()
            {
                // Saved only when the sorted-column color differs from DefaultColorSortedColumn.
                return ColorSortedColumn != DefaultColorSortedColumn;
            }
            
        #endregion

        #region ShouldSerializeFontColumns

        private bool ShouldSerializeFontColumns()
            {
                // Tests the field, not the getter. Otherwise the fallback to the control's Font
                // would always look like an explicit font and be saved.
                return (this.m_FontColumns != null);
            }
            
        #endregion

        #region ShouldSerializeFontGroups
        
        private bool ShouldSerializeFontGroups()
            {
                // A null field, or a font equal by value to BetterListViewGroup.DefaultFont, is
                // not saved. Because object.Equals compares font values, a separate but identical
                // instance also counts as the default.
                return m_FontGroups != null && !object.Equals(m_FontGroups, BetterListViewGroup.DefaultFont);
            }
            
        #endregion
        
        #region ShouldSerializeFontItems
        
        private bool ShouldSerializeFontItems()
            {
                // Reads the same private base-class field that ResetFontItems clears, looked up by
                // the name "fontItems".
                FieldInfo field = typeof(BetterListViewBase).GetField("fontItems", BindingFlags.NonPublic | BindingFlags.Instance);
                // A null field means no explicit item font was set, so nothing is saved.
                return !(field.GetValue(this) == null);
            }
            
        #endregion

        #region ShouldSerializeForeColorColumns

        private bool ShouldSerializeForeColorColumns()
            {
            // Tests the field so the fallback to ForeColor is not saved as an explicit color.
            return !m_ForeColorColumns.IsEmpty;
            }
            
        #endregion

        #region ShouldSerializeForeColorGroups
        
        private bool ShouldSerializeForeColorGroups()
            {
            // Not saved when the field is Empty or equals BetterListViewGroup.DefaultForeColor.
            return !m_ForeColorGroups.IsEmpty && m_ForeColorGroups != BetterListViewGroup.DefaultForeColor;
            }
            
        #endregion

        #region ShouldSerializeGridLines
        
        private bool ShouldSerializeGridLines()
            {
                // Saved only when the mode is not Vertical.
                return !(this.GridLines == BetterListViewGridLines.Vertical);
            }
            
        #endregion

        #region ShouldSerializeHScrollBarDisplayMode
        
        private bool ShouldSerializeHScrollBarDisplayMode()
            {
                // Saved only when the mode is not ShowIfNeeded.
                return !(HScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded);
            }
            
        #endregion

        #region ShouldSerializeHScrollBarHeight
        
        private bool ShouldSerializeHScrollBarHeight()
            {
                // A height equal to the current system metric is not saved, so a form designed
                // with the default follows the metric of whichever machine runs it.
                return !(HScrollBarHeight == SystemInformation.HorizontalScrollBarHeight);
            }
            
        #endregion

        #region ShouldSerializeSortedColumnsRowsHighlight
        
        private bool ShouldSerializeSortedColumnsRowsHighlight()
            {
                // Saved only when the mode is not ShowMultiColumnOnly.
                return !(SortedColumnsRowsHighlight == BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly);
            }
            
        #endregion

        #region ShouldSerializeTileSize
        
        private bool ShouldSerializeTileSize()
            {
                // Reads through the TileSize getter, which builds the size from the Tile layout
                // object.
                Size tileSize = TileSize;
                // Both dimensions must match 216 by 48 for the size to count as default. Example:
                // 216 by 60 is saved.
                return !(tileSize.Width == 216 && tileSize.Height == 48);
            }
            
        #endregion
        
        #region ShouldSerializeView
        
        private bool ShouldSerializeView()
            {
                // Saved only when the view is not Details.
                return !(View == BetterListViewView.Details);
            }
            
        #endregion
        
        #region ShouldSerializeVScrollBarDisplayMode
        
        private bool ShouldSerializeVScrollBarDisplayMode()
            {
                // Saved only when the mode is not ShowIfNeeded.
                return !(VScrollBarDisplayMode == BetterListViewScrollBarDisplayMode.ShowIfNeeded);
            }
            
        #endregion

        #region ShouldSerializeVScrollBarWidth
        
        private bool ShouldSerializeVScrollBarWidth()
            {
                // Compared with the current system scroll-bar width, in the same way as the
                // horizontal height.
                return !(VScrollBarWidth == SystemInformation.VerticalScrollBarWidth);
            }

        #endregion
        
        #endregion

        #endregion

        /// Properties

        #region Activation (Behavior)
        
        /// <summary>
        /// Item activation mode
        /// </summary>
        [Category("Behavior")]
        [Description("Item activation mode")]
        public ItemActivation Activation
            {
            // Plain storage, with no validation, event or redraw on change.
            get { return m_Activation; }
            set { m_Activation = value; }
            }
            
        #endregion

        #region AllowAutoScroll (Behavior)

        /// <summary>
        /// Allow automatic scrolling of content when mouse is outside client area on some actions
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Allow automatic scrolling of content when mouse is outside client area on some actions")]
        public bool AllowAutoScroll
            {
            // Plain storage. The designer default is true.
            get { return m_AllowAutoScroll; }
            set { m_AllowAutoScroll = value; }
            }
            
        #endregion

        #region AllowAutoToolTips (Behavior)
        
        /// <summary>
        /// Allow automatic ToolTips to be displayed on items
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Allow automatic ToolTips to be displayed on items")]
        public bool AllowAutoToolTips
            {
            // Plain storage. The designer default is true.
            get { return m_AllowAutoToolTips; }
            set { m_AllowAutoToolTips = value; }
            }

        #endregion

        #region DisableGroupCollapse (Behavior)

        internal bool DisableGroupCollapse
            {
            // Returns false on every read. Nothing in this class stores a value for it.
            get { return false; }
            }

        #endregion

        #region DisableItemReorder (Behavior)

        internal bool DisableItemReorder
            {
            // Returns false on every read.
            get { return false; }
            }
            
        #endregion

        #region DisableColumnResize (Behavior)

        internal bool DisableColumnResize
            {
            // Returns false on every read.
            get { return false; }
            }

        #endregion
        
        #region AllowedDragEffects (Behavior)
        /// <summary>
        /// Allowed effects for Drag and Drop operations
        /// </summary>
        [Category("Behavior")]
        [Description("Allowed effects for Drag and Drop operations")]
        [Editor(typeof(DragEffectsEditor), typeof(UITypeEditor))]
        public DragDropEffects AllowedDragEffects
            {
            // The Editor attribute makes the property grid edit this value through
            // DragEffectsEditor instead of the default enum editor.
            get
                {
                return m_AllowedDragEffects;
                }
            set
                {
                // Any DragDropEffects combination is stored as given, without an equality check.
                m_AllowedDragEffects = value;
                }
            }
            
        #endregion

        #region AllowDrag (Behavior)

        /// <summary>
        /// Allow Drag and Drop operation to be initiated
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Allow Drag and Drop operation to be initiated")]
        public bool AllowDrag
            {
            // Plain storage. The designer default is false.
            get { return m_AllowDrag; }
            set { m_AllowDrag = value; }
            }
            
        #endregion

        #region AllowDrop (Behavior)

        /// <summary>
        /// Allow dropping data on the control with Drag and Drop mechanism
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Allow dropping data on the control with Drag and Drop mechanism")]
        public override bool AllowDrop
            {
            // Reads come from the base control's AllowDrop, while writes go to the allowDrop field
            // and then RefreshAllowDrop.
            get { return base.AllowDrop; }
            set
                {
                // The early return compares against the allowDrop field rather than
                // base.AllowDrop.
                if (allowDrop == value)
                    return;

                allowDrop = value;
                // Called only when the allowDrop field actually changed.
                RefreshAllowDrop();
                }
            }
            
        #endregion

        /// Internal properties

        #region DisableMultiSelect (Behavior)

        internal bool DisableMultiSelect
            {
            // Returns false on every read. Nothing in this class stores a value for it.
            get { return false; }
            }

        #endregion
        }
    }
