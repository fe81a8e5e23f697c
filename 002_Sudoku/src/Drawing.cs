/*
 * Renders small square glyph bitmaps and builds rounded-rectangle paths for the board's drawing
 * code. GetImage fills a size-by-size bitmap with a background, can add a frame, then draws one of
 * eight shapes chosen by kind, placed with margins derived from size. SetRoundPath rewrites a
 * caller-supplied GraphicsPath, and the two methods share no state.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

internal static class Drawing
{
  public static Bitmap GetImage(int kind, int size, Color back, Color edge, Color draw)
  {
    // Every glyph coordinate comes from size. fiveP is an eighth of size but never below 2, half1
    // and half2 lie one and two margins in from the far side, halfF is two margins in, and halfT
    // is size minus both margins. For size 32 this gives middl 16, fiveP 4, half1 28, half2 24,
    // halfF 8 and halfT 24.
    float sizeF = size;
    float middl = sizeF / 2;
    float fiveP = middl / 4;

    if (fiveP < 2)
      fiveP = 2;
    
    float half1 = sizeF - fiveP;
    float half2 = half1 - fiveP;
    float halfF = fiveP * 2;
    float halfT = sizeF - fiveP * 2;

    Bitmap bitmap = new Bitmap(size, size, PixelFormat.Format24bppRgb);
    Graphics graphics = Graphics.FromImage(bitmap);
    Brush brush = new SolidBrush(back);

    graphics.FillRectangle(brush, 0, 0, size, size);
    
    brush.Dispose();

    // An empty edge color means no frame, and the inset pen keeps any frame inside the bitmap.
    // Without a frame, halfT shrinks by one when fiveP + 2 * halfT exceeds size, so for size 32 (4
    // + 48 > 32) the square and the circle get width 23.
    if (!edge.IsEmpty)
    {
      Pen pen = new Pen(edge, sizeF / 16f);
      
      pen.Alignment = PenAlignment.Inset;
      graphics.DrawRectangle(pen, 0, 0, sizeF, sizeF);
      pen.Dispose();
    } else if (fiveP + halfT + halfT > size)
      halfT--;

    // Only the background is drawn when draw is empty or kind is not positive, and kinds above 8
    // match no case.
    if (!draw.IsEmpty && kind > 0)
    {
      Brush fon = new SolidBrush(draw);
      Pen pen = new Pen(draw, sizeF / 12f);

      PointF[] points = null;
      PointF p1, p2, p3, p4;
      p1 = p2 = p3 = p4 = PointF.Empty;

      graphics.SmoothingMode = SmoothingMode.HighQuality;

      switch (kind)
      {
        case 1: // square
          pen.Alignment = PenAlignment.Inset;
          graphics.DrawRectangle(pen, fiveP, fiveP, halfT, halfT);
          break;
        case 2: // left arrowhead
          points = new PointF[] { new PointF(fiveP, middl),
                                  new PointF(half1, fiveP),
                                  new PointF(half2, middl),
                                  new PointF(half1, half1)  };
          break;
        case 3: // right arrowhead
          points = new PointF[] { new PointF(fiveP, fiveP),
                                  new PointF(half1, middl),
                                  new PointF(fiveP, half1),
                                  new PointF(halfF, middl)  };
          break;
        case 4: // line
          p1 = new PointF(fiveP, middl);
          p2 = new PointF(half1, middl);
          break;
        case 5: // cross
          p1 = new PointF(fiveP, middl);
          p2 = new PointF(half1, middl);
          p3 = new PointF(middl, fiveP);
          p4 = new PointF(middl, half1);
          break;
        case 6: // diagonal
          p1 = new PointF(fiveP, fiveP);
          p2 = new PointF(half1, half1);
          p3 = new PointF(fiveP, half1);
          p4 = new PointF(half1, fiveP);
          break;
        case 7: // circle
          pen.Alignment = PenAlignment.Inset;
          graphics.DrawEllipse(pen, fiveP, fiveP, halfT, halfT);
          break;
        // p2 equals p3, so the two strokes of the check mark meet at the bottom centre.
        case 8: // check mark
          p1 = new PointF(halfF, middl);
          p3 = new PointF(middl, half1);
          p2 = p3;
          p4 = new PointF(half2, fiveP);
          break;
      }
      
      if (points != null)
        graphics.FillPolygon(fon, points);

      // A segment is drawn only when its start point is not the origin, and unused points stay
      // PointF.Empty. Because fiveP is at least 2, no used point is (0, 0).
      if (!p1.IsEmpty)
        graphics.DrawLine(pen, p1, p2);
      if (!p3.IsEmpty)
        graphics.DrawLine(pen, p3, p4);

      fon.Dispose();
      pen.Dispose();
    }

    graphics.Dispose();

    return bitmap;
  }

  /// <summary>
  /// Clears the path and traces the outline clockwise: top edge, then the corner arcs from 270, 0,
  /// 90 and 180 degrees, each in a corner box of side 2 * radius. For rect (0, 0, 100, 50) with
  /// radius 10, the top line runs from x 10 to 90 and the top-right arc box starts at (80, 0).
  /// </summary>
  public static void SetRoundPath(GraphicsPath path, Rectangle rect, int radius)
  {
    path.Reset();

    int top  = rect.Top;
    int left = rect.Left;
    int right = rect.Right;
    int bottom = rect.Bottom;

    int l1 = left + radius;
    int r1 = right - radius;
    int t1 = top  + radius;
    int b1 = bottom - radius;

    int dia = radius * 2;

    int r2 = right - dia;
    int b2 = bottom - dia;

    path.AddLine(l1, top, r1, top);
    path.AddArc(r2, top, dia, dia, 270, 90);
    path.AddLine(right, t1, right, b1);
    path.AddArc(r2, b2, dia, dia, 0, 90);
    path.AddLine(r1, bottom, l1, bottom);
    path.AddArc(left, b2, dia, dia, 90, 90);
    path.AddLine(left, b1, left, t1);
    path.AddArc(left, top, dia, dia, 180, 90);
    path.CloseFigure();
  }
}
