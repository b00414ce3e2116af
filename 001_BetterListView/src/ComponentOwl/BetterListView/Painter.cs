/*
 * Paints the list view's default look with GDI+ and WinForms helpers: background with optional
 * faded image, column headers, the header row, group expand buttons, check boxes and single-line
 * text. Each method draws straight onto the Graphics it is given and disposes every brush, pen and
 * image-attributes object it creates. PaintColumnHeader and PaintBackground take their surface and
 * rectangles from the draw event arguments, so values a handler left on those objects are
 * honoured. Align and PaintText are shared helpers for positioning and text output.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Default painting of the control's parts.</summary>
	internal static class Painter
	{
		/// <summary>Paints the background: color, the sorted column, and the background image per alignment, layout and opacity.</summary>
		internal static void PaintBackground(BetterListViewDrawBackgroundEventArgs eventArgs, Image image, ContentAlignment alignment, ImageLayout layout, byte opacity, Color backColor, Color sortedColumnColor, bool enabled)
		{
			Graphics graphics = eventArgs.Graphics;
			Rectangle bounds = eventArgs.Bounds;
			// A disabled control is filled with SystemColors.Control instead of backColor.
			using (SolidBrush brush = new SolidBrush(enabled ? backColor : SystemColors.Control))
				graphics.FillRectangle(brush, bounds);
			if (eventArgs.DrawSortedColumn)
			{
				using (SolidBrush brush = new SolidBrush(sortedColumnColor))
					graphics.FillRectangle(brush, eventArgs.SortedColumnBounds);
			}
			// A missing image or zero opacity ends painting after the colour fills.
			if (image == null || opacity == 0)
				return;
			using (ImageAttributes attributes = new ImageAttributes())
			{
				// A new ColorMatrix starts as the identity, so only the alpha factor changes. For
				// example, opacity 128 scales alpha by 128/255, about 0.5.
				attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity / 255f });
				Size size = image.Size;
				if (layout == ImageLayout.Tile)
				{
					// Tiles start at the top-left corner and step by the image size. The last row
					// and column can run past the bounds.
					for (int y = bounds.Top; y < bounds.Bottom; y += size.Height)
						for (int x = bounds.Left; x < bounds.Right; x += size.Width)
							DrawImage(graphics, image, new Rectangle(new Point(x, y), size), attributes);
					return;
				}
				if (layout == ImageLayout.Stretch)
					size = bounds.Size;
				else if (layout == ImageLayout.Zoom)
				{
					// The smaller ratio keeps the whole image inside the bounds. For example,
					// bounds of 400×300 and an image of 200×100 give ratios 2 and 3, so the image
					// is scaled by 2 to 400×200. The results are truncated to whole pixels.
					float scale = Math.Min(bounds.Width / (float)size.Width, bounds.Height / (float)size.Height);
					size = new Size((int)(size.Width * scale), (int)(size.Height * scale));
				}
				// Center overrides the given alignment. Stretch already fills the bounds, and None
				// keeps the image size with the caller's alignment.
				if (layout == ImageLayout.Center)
					alignment = ContentAlignment.MiddleCenter;
				DrawImage(graphics, image, Align(bounds, size, alignment), attributes);
			}
		}

		private static void DrawImage(Graphics graphics, Image image, Rectangle target, ImageAttributes attributes)
		{
			// Draws the whole source image in pixels into the target, so it is scaled to the
			// target's size and the alpha matrix is applied.
			graphics.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}

		/// <summary>Places a size in the bounds per the alignment.</summary>
		internal static Rectangle Align(Rectangle bounds, Size size, ContentAlignment alignment)
		{
			int x = bounds.X;
			int y = bounds.Y;
			// ContentAlignment values are distinct bits, so masking with the three values of a
			// column tests that column; left needs no change. For example, bounds X 10 and width
			// 100 with width 30 gives x 45 when centred and 80 when right-aligned.
			if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
				x += (bounds.Width - size.Width) / 2;
			else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
				x = bounds.Right - size.Width;
			// Rows are tested the same way, with top as the default. A size larger than the bounds
			// gives a negative centring offset, so the rectangle overhangs both sides equally.
			if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
				y += (bounds.Height - size.Height) / 2;
			else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
				y = bounds.Bottom - size.Height;
			return new Rectangle(new Point(x, y), size);
		}

		/// <summary>Paints a column header: its frame, image, text and sort arrow.</summary>
		internal static void PaintColumnHeader(BetterListViewDrawColumnHeaderEventArgs eventArgs, ImageList imageList, BetterListViewSortOrder sortOrder, bool enabled, int maximumTextLines)
		{
			Graphics graphics = eventArgs.Graphics;
			Rectangle bounds = eventArgs.Bounds;
			BetterListViewColumnHeader column = eventArgs.ColumnHeader;
			BetterListView listView = column.ListView;
			if (eventArgs.ColumnHeaderStateInfo.Hot)
				graphics.FillRectangle(SystemBrushes.ControlLightLight, bounds);
			// Separator on the header's last pixel column, inset 2 pixels at the top and 3 at the
			// bottom.
			graphics.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top + 2, bounds.Right - 1, bounds.Bottom - 3);
			int left = bounds.X + BetterListView.ElementPadding;
			int right = bounds.Right - BetterListView.ElementPadding;
			// An out-of-range ImageIndex, including a negative one, skips the image; the text then
			// starts at the left padding.
			if (imageList != null && column.ImageIndex >= 0 && column.ImageIndex < imageList.Images.Count)
			{
				imageList.Draw(graphics, left, bounds.Y + (bounds.Height - imageList.ImageSize.Height) / 2, column.ImageIndex);
				left += imageList.ImageSize.Width + BetterListView.ElementPadding;
			}
			if (sortOrder != BetterListViewSortOrder.None)
			{
				int middle = bounds.Y + bounds.Height / 2;
				// Reserves 9 pixels for an arrow 8 wide. Ascending puts the base at middle+2 and
				// the tip at middle−2, so it points up; descending is the mirror and points down.
				right -= 9;
				Point[] arrow = sortOrder == BetterListViewSortOrder.Ascending
					? new[] { new Point(right, middle + 2), new Point(right + 8, middle + 2), new Point(right + 4, middle - 2) }
					: new[] { new Point(right, middle - 2), new Point(right + 8, middle - 2), new Point(right + 4, middle + 2) };
				graphics.FillPolygon(enabled ? SystemBrushes.ControlDarkDark : SystemBrushes.GrayText, arrow);
				right -= BetterListView.ElementPadding;
			}
			// A column not attached to a list view falls back to Control.DefaultFont and, when
			// enabled, to SystemColors.ControlText.
			Font font = listView != null ? listView.FontColumns : Control.DefaultFont;
			Color color = !enabled ? SystemColors.GrayText : (listView != null ? listView.ForeColorColumns : SystemColors.ControlText);
			// A maximumTextLines of zero or less counts as one line, and the box never exceeds the
			// header height. It is centred vertically, and its width is clamped at 0 when the
			// image and arrow use up the space.
			int height = Math.Min(bounds.Height, font.Height * Math.Max(1, maximumTextLines));
			PaintText(graphics, column.Text, font, new Rectangle(left, bounds.Y + (bounds.Height - height) / 2, Math.Max(0, right - left), height), color, TextAlignmentHorizontal.Left);
		}

		/// <summary>Paints the header row's background.</summary>
		internal static void PaintHeaderBackground(Graphics graphics, Rectangle bounds)
		{
			graphics.FillRectangle(SystemBrushes.Control, bounds);
			// Separator along the row's last pixel line.
			graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
		}

		/// <summary>Paints a group's expand button: minus when expanded, plus when collapsed.</summary>
		internal static void PaintExpandButton(Graphics graphics, Rectangle bounds, bool expanded, Color color)
		{
			using (Pen pen = new Pen(color))
			{
				// Width and height are reduced by one because GDI+ draws a rectangle outline one
				// pixel wider and taller than the given size.
				graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				int middleX = bounds.X + bounds.Width / 2;
				int middleY = bounds.Y + bounds.Height / 2;
				graphics.DrawLine(pen, bounds.X + 2, middleY, bounds.Right - 3, middleY);
				// The horizontal bar is always drawn. The vertical bar is added only when
				// collapsed, which turns the minus into a plus.
				if (!expanded)
					graphics.DrawLine(pen, middleX, bounds.Y + 2, middleX, bounds.Bottom - 3);
			}
		}

		/// <summary>Paints a check box in a check state.</summary>
		internal static void PaintCheckBox(Graphics graphics, Rectangle bounds, CheckState state, bool enabled)
		{
			// Only Checked maps to the checked look. Indeterminate is drawn as an empty box and
			// then marked with a square inset 3 pixels on each side.
			ButtonState buttonState = state == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
			if (!enabled)
				buttonState |= ButtonState.Inactive;
			ControlPaint.DrawCheckBox(graphics, bounds, buttonState | ButtonState.Flat);
			if (state == CheckState.Indeterminate)
				graphics.FillRectangle(SystemBrushes.ControlDark, Rectangle.Inflate(bounds, -3, -3));
		}

		/// <summary>Paints one line of text, vertically centred and ended with an ellipsis when it does not fit.</summary>
		internal static void PaintText(Graphics graphics, string text, Font font, Rectangle bounds, Color color, TextAlignmentHorizontal alignment)
		{
			// NoPrefix shows an ampersand literally instead of turning it into a mnemonic
			// underline. Left alignment needs no flag.
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
			if (alignment == TextAlignmentHorizontal.Center)
				flags |= TextFormatFlags.HorizontalCenter;
			else if (alignment == TextAlignmentHorizontal.Right)
				flags |= TextFormatFlags.Right;
			TextRenderer.DrawText(graphics, text, font, bounds, color, flags);
		}
	}
}
