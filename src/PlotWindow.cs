/*
 * Maps a world rectangle, MinX to MaxX by MinY to MaxY, onto the pixels of a WinForms paint
 * surface, and uses that mapping to draw curves, point disks, bars, polylines and segments, and to
 * let the mouse pan, zoom and edit arrays of points and vectors. Initialize has to run in each
 * Paint handler before any drawing: it reads the surface size, keeps a white back bitmap of that
 * size, and picks grafika, the target every drawing method writes to. When the bitmap is the
 * target, CopyToScreen shows it. Point arrays come either as FixedBlock pointers with a count or
 * as NativeArray pointers read through Module1.size and Module1.at. State kept between calls lives
 * in static Module1 fields and is shared by every PlotWindow: the last mouse position, the picked
 * point or vector, the last LineTo pixel buffers and one-time guard bits.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Native;

public partial class PlotWindow : IDisposable
{
    
    /// <summary>
    /// Every line, curve, bar and segment is drawn with this pen. The color overloads change its
    /// color through Kolor and then restore it.
    /// </summary>
    public Pen CurvePen;
            public Pen penOsie;
            public Pen penSiatka;
            public Font fontOsie;
            public SolidBrush brushFont;
            /// <summary>
            /// Fills the disks that Punkty draws.
            /// </summary>
            public SolidBrush brushPunky;
            /// <summary>
            /// The world rectangle covers the whole surface. World Y grows upward while pixel Y
            /// grows downward, and ToPixelY and ToWorldY flip between the two.
            /// </summary>
            protected double MinX ;
            protected double MaxX ;
            protected double MinY ;
            protected double MaxY;
            /// <summary>
            /// The target of every drawing call. It is either grafPBox or grafBMP, as set by
            /// Initialize and CopyToScreen.
            /// </summary>
            protected Graphics grafika;
            protected Graphics grafPBox;
            protected Graphics grafBMP;
            protected Bitmap bitmapa;
            /// <summary>
            /// Surface size in pixels, set by Initialize. Every coordinate conversion divides by
            /// these values or by the world span.
            /// </summary>
            protected int Width ;
            protected int Height;
            /// <summary>
            /// Each holds one saved color that Kolor restores. A second save overwrites the first
            /// one.
            /// </summary>
            private Color PenKolor;
            private Color BrushKolor;
            /// <summary>
            /// When true, Skala reshapes the ranges so that one world unit has the same pixel
            /// length on both axes.
            /// </summary>
            public bool SquareAxes; 
            public int podzN ;
            /// <summary>
            /// Snapping steps applied through FunZiarna to points placed or moved with the mouse.
            /// Zero or a negative value turns snapping off.
            /// </summary>
            public double SeedX ;
            public double SeedY ;
            /// <summary>
            /// DrawBars, DrawDiscreteBars and Linie spread their values over x from 0 to Zakres.
            /// </summary>
            public double Zakres ;  //zakres osi x
            /// <summary>
            /// The zoom center that SkalaMouse uses when srodek is 2.
            /// </summary>
            public double FixedX;
            public double FixedY ;
            public int srodek ;  // 0 0  2 FixedX ; 1 srodek okna
            /// <summary>
            /// Radius of the drawn point disks in pixels. It is also the hit tolerance of
            /// KtoryPunkt whenever it exceeds 3.
            /// </summary>
            public int promien ;


            /// <summary>
            /// Width and Height stay zero here. Initialize must set them before any conversion or
            /// drawing.
            /// </summary>
            public PlotWindow ()
            {
                MinX = -2; MaxX = 2; MinY = -2; MaxY = 2; podzN = 6; SeedX = 0; SeedY = 0; Zakres = 10; promien = 4;
                CurvePen = new Pen(Color.Blue);
                penOsie = new Pen(Color.DimGray);
                penSiatka = new Pen(Color.Silver);
                fontOsie = new Font (FontFamily.GenericSansSerif, 8, FontStyle.Regular);
                brushPunky = new SolidBrush(Color.Green);
                brushFont = new SolidBrush(Color.Black);
                PenKolor = CurvePen.Color;
                BrushKolor = brushPunky.Color;
            }

        private unsafe void ReleaseResources()
        {
            // A LineTo call with zero points frees the pixel buffers kept by the last LineTo and
            // sets Module1.lastRozmiar to 0.
            LineTo(null, 0, false);
            if (penOsie != null) penOsie.Dispose();
            if (fontOsie != null) fontOsie.Dispose();
            if (brushFont != null) brushFont.Dispose();
            if (brushPunky != null) brushPunky.Dispose();
            if (CurvePen != null) CurvePen.Dispose();
            if (penSiatka != null) penSiatka.Dispose();
            if (grafBMP != null) grafBMP.Dispose();
            if (bitmapa != null) bitmapa.Dispose();
        }

        public double PixelsPerUnitX()
        {
            return Width / (MaxX - MinX);
        }

        public double PixelsPerUnitY()
        {
            return Height / (MaxY - MinY);
        }
        public void UstawPromienX(double r)
        {
            // Converts a world length on the Y scale into pixels and truncates it. For example, r
            // 0.1, Height 200 and a Y span of 4 give 5 pixels.
            promien = (int)((r * Height) / (MaxY - MinY));
        }
        public int ToPixelX(double x)
        {
            // Example: MinX -2, MaxX 2 and Width 400 map x 1 to 3/4 of 400, which is pixel 300.
            // ZakresInt clamps points far outside the range so the int cast stays valid.
            return ZakresInt((x - MinX) / (MaxX - MinX) * Width);
        }
        
        public int ToPixelY(double y)
        {
            // The subtraction from MaxY flips the axis. With MinY -2, MaxY 2 and Height 200, y 1
            // maps to 1/4 of 200, which is pixel 50, and MaxY maps to the top row.
            return ZakresInt((MaxY - y) / (MaxY - MinY) * Height);
        }

        public double ToWorldX(int x)
        {
            // The inverse of ToPixelX, apart from its truncation. Pixel 300 with the range above
            // gives -2 + 4*300/400 = 1.
            return MinX + ((MaxX - MinX) * x) / Width;
        }

        public double ToWorldY(int y)
        {
            return MaxY - ((MaxY - MinY) * y / Height);
        }
        public void CopyToScreen()
        {
            // The bitmap goes onto the paint Graphics at the origin. Later calls then draw
            // directly on screen, over the copied picture.
            grafPBox.DrawImage(bitmapa, 0, 0);
            grafika = grafPBox;
        }

        public double FunZiarna(double z, double r)
        {
            // Rounds r to the nearest multiple of z, and a tie rounds up. With z 0.5, r 1.3 gives
            // floor(1.55/0.5) = 3, so the result is 1.5, and r 1.2 gives floor(2.9) = 2, so the
            // result is 1.0.
            if ( z > 0.0f ) r = z * Module1.floor((r + 0.5 * z) / z);
            return r;
        }
        public int ZakresInt (double w)
        {
            // Any value beyond plus or minus 200000000 is clamped to that bound. Values inside it
            // are truncated toward zero by the cast.
            const int max = 200000000;
            int liczba;
            if (w > max) liczba = max;
            else if (w < -max) liczba = -max;
            else liczba = (int)(w);
            return liczba;
        }
        public void Initialize(PaintEventArgs uchwyt) {
                Initialize(uchwyt, true);
            }


            /// <summary>
            /// Width and Height are taken from the whole paint surface. When the size changes, or on the
            /// first call, the back bitmap is recreated white. With buforAktywny true, drawing goes
            /// straight to the paint Graphics. Otherwise it goes to the bitmap and needs
            /// CopyToScreen.
            /// </summary>
            public void Initialize(PaintEventArgs uchwyt, [MarshalAs(UnmanagedType.U1)] bool buforAktywny) {
                
                // Bit 1 of the guard marks that Module1.lastSquareAxes has been set up. On the
                // first call it starts as false, so a SquareAxes already true triggers the Skala
                // below.
                if (!Convert.ToBoolean( Module1.initializeGuard & 1)) {           
                    Module1.initializeGuard = Module1.initializeGuard | 1 ;
                    
                    try {
                        Module1.lastSquareAxes = false;
                        Module1.initializeGuard = Module1.initializeGuard | 1;
                    } finally {
                             if (!Convert.ToBoolean(Module1.initializeGuard & 1)) {
                               Module1.initializeGuard = Module1.initializeGuard & 0xfffffffe;
                               }
                            }
                }
      
                
                // The previous size is kept so that a resize can be detected and the bitmap
                // rebuilt.
                int oldWidth = Width;
                int oldHeight = Height;
                // The clip is lifted for a moment, as a partial repaint clips to its region only.
                GraphicsState stan = uchwyt.Graphics.Save();
                uchwyt.Graphics.ResetClip();
                Width = (int)uchwyt.Graphics.VisibleClipBounds.Width;
                Height = (int)uchwyt.Graphics.VisibleClipBounds.Height;
                uchwyt.Graphics.Restore(stan);

                bool changed = Width != oldWidth || Height != oldHeight;
                // A PaintEventArgs Graphics is valid only during its Paint event, so it is stored
                // again on every call.
                grafPBox = uchwyt.Graphics;

                // When SquareAxes has turned on since the last paint, the current ranges are
                // reshaped at once to the new surface size.
                if (SquareAxes && Module1.lastSquareAxes != SquareAxes)Skala(MinX, MaxX, MinY, MaxY);
                Module1.lastSquareAxes = SquareAxes;

                if (bitmapa == null || changed) {
                    if (SquareAxes && Module1.lastSquareAxes == SquareAxes) Skala(MinX, MaxX, MinY, MaxY);
                    if (bitmapa != null) {
                        bitmapa.Dispose();
                        if (grafBMP != null) grafBMP.Dispose();
                    }
                    bitmapa = new Bitmap(Width, Height);
                    grafBMP = System.Drawing.Graphics.FromImage(bitmapa);
                    // A new bitmap starts white. Whatever was drawn into the old one is lost on a
                    // resize.
                    grafBMP.Clear(Color.White);
                }
                // grafika is chosen after the block above, which creates or replaces grafBMP.
                if (buforAktywny) {


                    grafika = grafPBox;
                } else {
                    grafika = grafBMP;
                }
            }

            public void Clear() {
                // Clears only the current target, which is the screen or the bitmap depending on
                // the last Initialize or CopyToScreen.
                grafika.Clear(Color.White);
            }

            public void Skala(double px, double kx, double py, double ky) {
                // Each axis is checked on its own. A pair whose max is not above its min is
                // ignored, and that axis keeps its old range.
                if (kx > px) {
                    MinX = px;
                    MaxX = kx;
                }
                if (ky > py) {
                    MinY = py;
                    MaxY = ky;
                }
                if (SquareAxes) {
                    double halfHeight, halfWidth, area, centerY;
                    // The center and the area stay fixed while the aspect is matched to the
                    // surface. For example, -2..2 on both axes (area 16) on a 400 by 200 surface
                    // gives half-widths 0.5*sqrt(32) ≈ 2.83 and 0.5*sqrt(8) ≈ 1.41, so both axes
                    // get about 70.7 pixels per unit.
                    double centerX = 0.5f * (MaxX + MinX);
                    centerY = 0.5f * (MaxY + MinY);
                    area = (MaxX - MinX) * (MaxY - MinY);
                    halfWidth = 0.5f * (Module1.sqrt((area * Width) / Height));
                    halfHeight = 0.5f * (Module1.sqrt((area * Height) / Width));
                    MinX = centerX - halfWidth;
                    MinY = centerY - halfHeight;
                    MaxX = centerX + halfWidth;
                    MaxY = centerY + halfHeight;
                }
            }
            public void Kolor(int i)  {
                // With zast false the color argument is unused, so this only restores the color
                // saved for pen or brush i.
                Color color = Color.Black;
                Kolor(i, color, false);
            }
            
            public void Kolor(int i, Color k) {
                Kolor(i, k, true);
            }

            public void Kolor(int  penBrush, Color k, bool zast)  {
                // penBrush 0 selects CurvePen and 1 selects brushPunky. zast true saves the
                // current color and sets k, while false restores the saved one. Any other penBrush
                // does nothing.
                if (penBrush == 0 && zast) {
                    PenKolor = CurvePen.Color;
                    CurvePen.Color = k;
                } else if (penBrush == 0 && !zast) {
                    CurvePen.Color = PenKolor;

                } else if (penBrush == 1 && zast) {
                    BrushKolor = brushPunky.Color;
                    brushPunky.Color = k;
                } else if (penBrush == 1 && !zast) {
                    brushPunky.Color = BrushKolor;
                }
            }

            /// <summary>
            /// All color overloads here and below follow one pattern: set color k, draw, then
            /// restore the earlier color.
            /// </summary>
            public unsafe void PlotFunction(delegate*< double,  double> Fun, double A, double B, Color k) {
                Kolor(0, k);
                PlotFunction(Fun, A, B);
                Kolor(0);
            }
            public unsafe void PlotFunction(delegate*<double, double> Fun, Color k) {
                Kolor(0, k);
                PlotFunction(Fun, MinX, MaxX);
                Kolor(0);
            }
            public unsafe void PlotFunction( delegate*<double, double> Fun) {
                  PlotFunction(Fun, MinX, MaxX);
            }

            /// <summary>
            /// y = Fun(x) for x from A to B as one connected curve: one sample for each pixel
            /// column, joined to the next sample by a segment.
            /// </summary>
            public unsafe void PlotFunction(delegate*<double, double> Fun, double A, double B) {
                int column, y, prevY;
                // One sample is taken per pixel column from the column of A to the column of B.
                // When B maps left of A, only the first sample is computed and nothing is drawn.
                int last = ToPixelX(B);
                column = ToPixelX(A);
                y = ToPixelY(Fun(ToWorldX(column)));
                for (column = column + 1; column <= last; column++) {
                    prevY = y;
                    y = ToPixelY(Fun(ToWorldX(column)));
                    grafika.DrawLine(CurvePen, column - 1, prevY, column, y);
                }
            }

            /////////////////////////////   Rysowanie    //////////////////////////////////
            public unsafe void ConvertToPixels(int* xe, int* ye, double xr, double yr) {
                int py;
                int px = ToPixelX(xr);
                py = ToPixelY(yr);
                // A null pointer skips that output, so a caller can ask for only one coordinate.
                if (xe != null) *xe = px;
                if (ye != null) *ye = py;
            }

            /// <summary>
            /// Co 0 only records the position and is used on mouse down. Co 1 pans by the drag
            /// distance. Co 2 zooms around a chosen center. The previous call's xi and yi are kept
            /// in Module1.lastXi and Module1.lastYi.
            /// </summary>
            public void SkalaMouse(int xi, int yi, int  Co)
            {
                // Bits 1 and 2 of the guard zero Module1.lastXi and Module1.lastYi once, on the
                // first call.
                if (!Convert.ToBoolean(Module1.skalaMouseGuard & 1)) {      
                    Module1.skalaMouseGuard |= 1;
                    try {
                        Module1.lastXi = 0;
                        Module1.skalaMouseGuard = Module1.skalaMouseGuard | 1;
                   }
                   finally {
                             if ( ! Convert.ToBoolean(Module1.skalaMouseGuard & 1))
                              {
                               Module1.skalaMouseGuard = Module1.skalaMouseGuard & 0xfffffffe;
                               }
                           }
                           
                }

                
               if (!Convert.ToBoolean(Module1.skalaMouseGuard & 2)) {
                     Module1.skalaMouseGuard = Module1.skalaMouseGuard | 2;
                     
                     try {
                           Module1.lastYi = 0; 
                           Module1.skalaMouseGuard = Module1.skalaMouseGuard | 2;
                     } finally {
                                if (!Convert.ToBoolean(Module1.skalaMouseGuard & 2)) 
                                 {
                                   Module1.skalaMouseGuard = Module1.skalaMouseGuard & 0xfffffffd;
                                }
                              }
                          
                    }
                
                
                
                double centerY, centerX, dy;
                // dx and dy are the drag distances in world units since the previous call. dy is
                // positive when the mouse moved up.
                double dx = ToWorldX(xi) - ToWorldX(Module1.lastXi);
                dy = ToWorldY(yi) - ToWorldY(Module1.lastYi);
                // The ranges are shifted against the drag, so the picture follows the mouse.
                if (Co == 1) Skala(MinX - dx, MaxX - dx, MinY - dy, MaxY - dy);
                else if (Co == 2) {
                    double scaleY, signY, scaleX, signX;
                    if (dx < 0.0f) signX = -1;
                    else signX = 1;
                    // A drag right or up shrinks the range, which zooms in. A drag left or down
                    // grows it. For example, a drag of 1% of the width gives 0.95 one way and
                    // 1/0.95 ≈ 1.053 the other. When the base goes below zero the new min exceeds
                    // the new max, and Skala leaves that axis unchanged.
                    scaleX = Module1.pow(1.0f - 5.0f * Module1.fabs(dx / (MaxX - MinX)), signX);
                    if (dy < 0.0f) signY = -1;
                    else signY = 1;
                    scaleY = Module1.pow(1.0f - 5.0f * Module1.fabs(dy / (MaxY - MinY)), signY);
                    centerX = 0.5f * (MinX + MaxX);
                    centerY = 0.5f * (MinY + MaxY);
                    // srodek 0 zooms about the world origin, 2 about FixedX and FixedY, and any
                    // other value about the window center.
                    if (srodek == 0) {
                        centerX = 0.0f;
                        centerY = 0.0f;
                    } else if (srodek == 2) {
                        centerX = FixedX;
                        centerY = FixedY;
                    }
                    // Each bound keeps its distance from the center, scaled. With SquareAxes on,
                    // Skala then re-squares the result from its area.
                    Skala((centerX + (MinX - centerX) * scaleX), (centerX + (MaxX - centerX) * scaleX), (centerY + (MinY - centerY) * scaleY), (centerY + (MaxY - centerY) * scaleY));
                }
                // Co 0 reaches here without changing the view, so a mouse down only sets the start
                // of the next drag.
                Module1.lastXi = xi;
                Module1.lastYi = yi;
            }

            
      [return: MarshalAs(UnmanagedType.U1)]
      public bool SkalaMouseDown( MouseEventArgs  uchwyt) {
         SkalaMouse(uchwyt.X, uchwyt.Y, 0);
         return true;
     }

     [return: MarshalAs(UnmanagedType.U1)]
      public bool SkalaMouseMove(MouseEventArgs  uchwyt) {
         // The left button zooms and the right button pans. Any other button returns false and
         // leaves the stored position as it was.
         int mode = 0;
         bool moved;
         if (uchwyt.Button == MouseButtons.Left) {
             mode = 2;
         } else if (uchwyt.Button == MouseButtons.Right) {
             mode = 1;
         } else {
             return false;
         }
         
         SkalaMouse( uchwyt.X, uchwyt.Y, mode);
         moved = true;
         return moved;
     }

     [return: MarshalAs(UnmanagedType.U1)]
      public unsafe bool KtoryPunkt(int* Nr, int xe, int ye, NativeArray* P) {
         bool res = false;
         // An empty array returns false without writing to Nr.
         if (Module1.size(P) > 0)
         {
             res = KtoryPunkt(Nr, xe, ye, Module1.at(P, 0), (int)Module1.size(P));
         }
         return res;
     }

     [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool KtoryPunkt(int* Nr, int xe, int ye, FixedBlock* P, int roz) {
                
                int found = -1;
                int idx, tolerance;
                // The hit area is a square of half-side max(3, promien) pixels around each point.
                tolerance = 3;
                if (tolerance < promien) tolerance = promien;
                for (idx = 0; idx < roz; idx++) {
                    int distX = Math.Abs(ToPixelX(P[idx].x)-xe);
                    int distY = Math.Abs(ToPixelY(P[idx].y)- ye);
                    if (distX <= tolerance && distY <= tolerance) {
                        // The loop does not stop, so the last matching index wins. Punkty draws
                        // higher indices later, so that is the disk on top.
                        found = idx;
                    }
                }
                if (Nr != null) *Nr = found;
                return found != -1;
            }

            public unsafe int ZmienPunkt(int xe, int ye, int Co, NativeArray* P)
            {
                int res = -1;
                if (Module1.size(P) > 0)
                {
                    res = ZmienPunkt(xe, ye, Co, Module1.at(P, 0), (int)Module1.size(P));
                }
                return res;
            }

            public unsafe int ZmienWektor(int xe, int ye, int Co, NativeArray* P, NativeArray* W) {
                int res = -1;
                // W is read at the same indices as P, so it must hold at least size(P) entries.
                if (Module1.size(P) > 0 && Module1.size(W) > 0) {
                    res = ZmienWektor(xe, ye, Co, Module1.at(P, 0), Module1.at(W, 0), (int)Module1.size(P));
                }
                return res;
            }
            
            public unsafe int UsunWstawPunkt(int xe, int ye, NativeArray* P) {
                // A click on a point removes it, and a click elsewhere adds one. The result is the
                // removed index or the new one.
                int res = UsunPunkt(xe, ye, P);
                if (res == -1) res = WstawPunkt(xe, ye, P);
                return res;
            }

            /// <summary>
            /// Co 0 picks the point under the mouse and returns its number, or -1. Co 1 moves the
            /// picked point to the mouse, snapped with SeedX and SeedY, and returns its number, or
            /// -1 when none is picked. The pick is kept in Module1.pickedPoint.
            /// </summary>
            public unsafe int ZmienPunkt(int xe, int ye, int Co, FixedBlock* P, int roz) {
                // The pick is stored even when it is -1, so a later Co 1 then does nothing.
                if (Co == 0) {
                    int nr;
                    KtoryPunkt(&nr, xe, ye, P, roz);
                    Module1.pickedPoint = nr;
                    return nr;
                }
                // An index outside P, such as one left over from a larger array, is rejected. So
                // is any Co other than 0 and 1.
                if (Co != 1 || Module1.pickedPoint < 0 || Module1.pickedPoint >= roz) return -1;
                P[Module1.pickedPoint].x = FunZiarna(SeedX, ToWorldX(xe));
                P[Module1.pickedPoint].y = FunZiarna(SeedY, ToWorldY(ye));
                return Module1.pickedPoint;
            }

            /// <summary>
            /// The vectors run from P[i] to P[i] + W[i], as LiniePW draws them. Co 0 picks the
            /// vector whose tip, else whose start, is under the mouse. Co 1 moves a picked tip to
            /// the mouse by changing W[i], or a picked start by changing P[i], so the vector moves
            /// whole. It returns the vector's number, or -1. The pick is kept in Module1.pickedVector
            /// and pickedTip.
            /// </summary>
            public unsafe int ZmienWektor(int xe, int ye, int Co, FixedBlock* P, FixedBlock* W, int roz) {
                int idx;
                if (Co == 0) {
                    // The tips are gathered so that KtoryPunkt can pick among them.
                    FixedBlock* tips = (FixedBlock*)Module1.malloc((uint)(roz * sizeof(FixedBlock)));
                    for (idx = 0; idx < roz; idx++) {
                        tips[idx].x = P[idx].x + W[idx].x;
                        tips[idx].y = P[idx].y + W[idx].y;
                    }
                    Module1.pickedTip = KtoryPunkt(&idx, xe, ye, tips, roz);
                    // A tip under the mouse takes precedence. Only when there is none are the
                    // start points searched, and idx is -1 when neither matches.
                    if (!Module1.pickedTip) KtoryPunkt(&idx, xe, ye, P, roz);
                    Module1.free(tips);
                    Module1.pickedVector = idx;
                    return idx;
                }
                idx = Module1.pickedVector;
                // The same pickedVector checks as in ZmienPunkt apply.
                if (Co != 1 || idx < 0 || idx >= roz) return -1;
                double x = FunZiarna(SeedX, ToWorldX(xe));
                double y = FunZiarna(SeedY, ToWorldY(ye));
                if (Module1.pickedTip) {
                    // Only W changes, so the start stays in place and the tip lands on the snapped
                    // mouse position.
                    W[idx].x = x - P[idx].x;
                    W[idx].y = y - P[idx].y;
                } else {
                    P[idx].x = x;
                    P[idx].y = y;
                }
                return idx;
            }

            /// <summary>
            /// Removes the point under the mouse from P and returns its former number, or -1 when
            /// no point is there.
            /// </summary>
            public unsafe int UsunPunkt(int xe, int ye, NativeArray* P) {
                int nr = -1;
                // Points after nr shift down one place in P, so their numbers change.
                if (KtoryPunkt(&nr, xe, ye, P)) Module1.erase(P, (uint)nr);
                return nr;
            }

            /// <summary>
            /// Appends a point at the mouse, snapped with SeedX and SeedY, to P and returns its
            /// number.
            /// </summary>
            public unsafe int WstawPunkt(int xe, int ye, NativeArray* P) {
                FixedBlock point;
                point.x = FunZiarna(SeedX, ToWorldX(xe));
                point.y = FunZiarna(SeedY, ToWorldY(ye));
                Module1.push_back(P, point);
                // push_back has appended the point, so its number is the new size minus one.
                return (int)Module1.size(P) - 1;
            }

            public unsafe void Punkty(FixedBlock* P, int rozmiar, Color k) {
                Kolor(1, k);
                Punkty(P, rozmiar);
                Kolor(1);
            }
            public unsafe void Punkty(NativeArray* P, Color k) {
                Kolor(1, k);
                if (Module1.size(P) > 0) {
                    Punkty(Module1.at(P, 0), (int)Module1.size(P));

                }
                Kolor(1);
            }

            public unsafe void Punkty(NativeArray* P) {

                if (Module1.size(P) > 0) {

                    Punkty(Module1.at(P, 0), (int)Module1.size(P));

                }
            }

            public unsafe void Punkty(FixedBlock* P, int rozmiar) {
                int idx, py, px;
                // Each disk is centered on its point. For example, promien 4 gives an 8 pixel disk
                // with its top-left corner at px-4, py-4.
                int diameter = promien * 2;
                for (idx = 0; idx < rozmiar; idx++) {
                    px = ToPixelX(P[idx].x);
                    py = ToPixelY(P[idx].y);
                    grafika.FillEllipse(brushPunky, px - promien, py - promien, diameter, diameter);
                }
            }
            
            public unsafe void DrawBars(double* P, int rozmiar, Color k) {
                Kolor(0, k);
                DrawBars(P, rozmiar);
                Kolor(0);
            }

            public unsafe void DrawBars(NativeDoubleArray* P, Color k) {
                Kolor(0, k);
                if (Module1.size(P) > 0) {
                    DrawBars(Module1.at(P, 0), (int)Module1.size(P));

                }
                Kolor(0);
            }
            public unsafe void DrawBars(NativeDoubleArray* P) {

                if (Module1.size(P) > 0) {

                    DrawBars(Module1.at(P, 0), (int)Module1.size(P));

                }
            }

            public unsafe void DrawBars(double* P, int rozmiar) {
                if (rozmiar <= 0) return;
                int right, idx, top, left, baseY;
                // The x span 0..Zakres is split into rozmiar equal bins. For example, Zakres 10
                // and 5 values give bins 2 wide, with bar i over [2i, 2i+2]. Each bar is an
                // outline from the y = 0 line without a bottom edge, and neighbors share a side.
                double width = Zakres / rozmiar;
                idx = 0;
                // right starts at x 0, so the first bar's left side is at 0. Each later bar's left
                // side is the previous bar's right side.
                right = ToPixelX(0);
                baseY = ToPixelY(0);
                for (idx = 0; idx < rozmiar; idx++) {
                    left = right;
                    right = ToPixelX(idx * width + width);
                    top = ToPixelY(*(P + idx));
                    grafika.DrawLine(CurvePen, left, baseY, left, top);
                    grafika.DrawLine(CurvePen, left, top, right, top);
                    grafika.DrawLine(CurvePen, right, top, right, baseY);
                }
            }
            
            public unsafe void DrawDiscreteBars(double* P, int rozmiar, Color k) {
                Kolor(0, k);
                DrawDiscreteBars(P, rozmiar);
                Kolor(0);
            }
            

            public unsafe void DrawDiscreteBars(NativeDoubleArray* P, Color k){
                Kolor(0, k);
                if (Module1.size(P) > 0) {
                   
                    DrawDiscreteBars(Module1.at(P, 0), (int)Module1.size(P));
                }
                Kolor(0);
            }

            public unsafe void DrawDiscreteBars(NativeDoubleArray* P) {

                if (Module1.size(P) > 0) {

                    DrawDiscreteBars(Module1.at(P, 0), (int)Module1.size(P));
                }
            }

            public unsafe void DrawDiscreteBars(double* P, int rozmiar) {
                if (rozmiar <= 0) return;
                int idx, x, y, baseY;
                // The step divides by rozmiar, so the spikes sit at 0, step, and so on up to
                // Zakres minus step. For example, Zakres 10 and 5 values give 0, 2, 4, 6, 8.
                double step = Zakres / rozmiar;
                baseY = ToPixelY(0);
                for (idx = 0; idx < rozmiar; idx++) {
                    x = ToPixelX(idx * step);
                    y = ToPixelY(*(P + idx));
                    grafika.DrawLine(CurvePen, x, baseY, x, y);
                }
            }
            
            public unsafe void Linie(double* P, int rozmiar, Color k) {
                Kolor(0, k);
                Linie(P, rozmiar);
                Kolor(0);
            }

            public unsafe void Linie(NativeDoubleArray* P, Color k){
                Kolor(0, k);
                if (Module1.size(P) > 0) {
                    Linie(Module1.at(P, 0), (int)Module1.size(P));

                }
                Kolor(0);
            }

            public unsafe void Linie(NativeDoubleArray* P) {

                if (Module1.size(P) > 0) {

                    Linie(Module1.at(P, 0), (int)Module1.size(P));

                }
            }

            public unsafe void Linie(double* P, int rozmiar) {
                if (rozmiar <= 1) return;
                int idx, y, x, prevY, prevX;
                // The step divides by rozmiar - 1, so the first value sits at x 0 and the last at
                // exactly Zakres. For example, Zakres 10 and 6 values give 0, 2, ..., 10. At least
                // two values are needed.
                double step =Zakres / (rozmiar - 1);
                idx = 1;
                x = ToPixelX(0);
                y = ToPixelY(*P);
                for (idx = 1; idx < rozmiar; idx++) {
                    prevX = x;
                    prevY = y;
                    x = ToPixelX(idx * step);
                    y = ToPixelY(*(P + idx));
                    grafika.DrawLine(CurvePen, prevX, prevY, x, y);
                }
            }
            
            public unsafe void Lamana(FixedBlock* P, int rozmiar, Color k) {
                Kolor(0, k);
                Lamana(P, rozmiar);
                Kolor(0);
            }

            public unsafe void Lamana(NativeArray* P, Color k) {
                Kolor(0, k);
                if (Module1.size(P) > 0) {
                    
                    Lamana(Module1.at(P, 0), (int)Module1.size(P));

                }
                Kolor(0);
            }
            public unsafe void Lamana(NativeArray* P) {

                if (Module1.size(P) > 0) {

                    Lamana(Module1.at(P, 0), (int)Module1.size(P));

                }
            }

            public unsafe void Lamana(FixedBlock* P, int rozmiar) {
                // Fewer than two points make no segment, so nothing is drawn.
                if (rozmiar <= 1) return;
                int idx = 1;
                int y;
                int x = ToPixelX(P->x);
                y = ToPixelY(P->y);
                for (idx = 1; idx < rozmiar; idx++) {
                    int prevX = x;
                    int prevY = y;
                    x = ToPixelX(P[idx].x);
                    y = ToPixelY(P[idx].y);
                    grafika.DrawLine(CurvePen, prevX, prevY, x, y);
                }
            }
            
            public unsafe void LiniePK(FixedBlock* P, FixedBlock* K, int roz, Color k) {
                Kolor(0, k);
                LiniePK(P, K, roz);
                Kolor(0);
            }

            public unsafe void LiniePK(NativeArray* P, NativeArray* K, Color k) {
                Kolor(0, k);
                LiniePK(P, K);
                Kolor(0);
            }
            public unsafe void LiniePK(NativeArray* P, NativeArray* K) {
                uint count = Module1.size(P);
                // The count is the smaller of the two sizes, so extra entries in the longer array
                // are ignored.
                if (count > Module1.size(K)) count = Module1.size(K);
                if (count > 0) {
                    LiniePK(Module1.at(P, 0), Module1.at(K, 0), (int)count);
                }
            }
            
            public unsafe void LiniePK(FixedBlock* P, FixedBlock* K, int rozmiar)
            {
                int idx;
                for (idx = 0; idx < rozmiar; idx++)
                {
                    int y2, y1, x2;
                    int x1 = ToPixelX(P[idx].x);
                    x2 = ToPixelX(K[idx].x);
                    y1 = ToPixelY(P[idx].y);
                    y2 = ToPixelY(K[idx].y);
                    grafika.DrawLine(CurvePen, x1, y1, x2, y2);
                }
            }
            ////////////////////////
            public unsafe void LiniePW(FixedBlock* P, FixedBlock* K, int roz, Color k)
            {
                Kolor(0, k);
                LiniePW(P, K, roz);
                Kolor(0);
            }
            public unsafe void LiniePW(NativeArray* P, NativeArray* K, Color k)
            {
                Kolor(0, k);
                LiniePW(P, K);
                Kolor(0);
            }
            public unsafe void LiniePW(NativeArray* P, NativeArray* K)
            { uint count = Module1.size(P);
                if (count > Module1.size(K)) count = Module1.size(K);
                if (count > 0)
                {
                    LiniePW(Module1.at(P, 0), Module1.at(K, 0), (int)count);
                }
            }

            public unsafe void LiniePW(FixedBlock* P, FixedBlock* W, int rozmiar)
            {
                int idx;
                for (idx = 0; idx < rozmiar; idx++)
                {
                    int y2, y1, x2;
                    int x1 = ToPixelX(P[idx].x);
                    // W holds offsets, so each segment runs from P[i] to P[i] + W[i].
                    x2 = ToPixelX(P[idx].x + W[idx].x);
                    y1 = ToPixelY(P[idx].y);
                    y2 = ToPixelY(P[idx].y + W[idx].y);
                    grafika.DrawLine(CurvePen, x1, y1, x2, y2);
                }
            }

            public unsafe void LineTo(NativeArray* P, Color k)
            {
                Kolor(0, k);
                LineTo(P);
                Kolor(0);
            }

            public unsafe void LineTo(NativeArray* P)
            {
                // An empty array draws nothing and leaves the buffers from the previous call in
                // place.
                if (Module1.size(P) > 0)
                {
                    
                    LineTo(Module1.at(P, 0), (int)Module1.size(P), false);

                }
            }

            //////=================================
            public unsafe void LineTo(FixedBlock* P, int rozmiar, [MarshalAs (UnmanagedType.U1)] bool move)
            {
             // These three guard bits set, on the first call only, lastRozmiar to 0 and the two
             // pixel buffer pointers to null.
             if (!Convert.ToBoolean (Module1.lineToGuard & 1)) {
                Module1.lineToGuard = Module1.lineToGuard | 1;
                    try {
                           Module1.lastRozmiar = 0;
                        Module1.lineToGuard = Module1.lineToGuard | 1;

                    } finally {
                            if (!Convert.ToBoolean(Module1.lineToGuard & 1 )) {
                               Module1.lineToGuard = Module1.lineToGuard & 0xfffffffe;
                              }

                    }
               }


             if (!Convert.ToBoolean(Module1.lineToGuard & 2)) {
                 Module1.lineToGuard = Module1.lineToGuard | 2;
                 try {
                     Module1.lastPixelsX = null;

                     Module1.lineToGuard = Module1.lineToGuard | 2;

                 } finally {
                     if ( !Convert.ToBoolean(Module1.lineToGuard & 2)) {

                         Module1.lineToGuard = Module1.lineToGuard & 0xfffffffd;
                     }
                 }


             }
                 if (!Convert.ToBoolean(Module1.lineToGuard & 4)) {
                 Module1.lineToGuard = Module1.lineToGuard | 4;
                 try {
                     Module1.lastPixelsY = (int*)0;
                     Module1.lineToGuard = Module1.lineToGuard | 4;

                 } finally {

                     if (!Convert.ToBoolean(Module1.lineToGuard & 4)) {
                         Module1.lineToGuard = Module1.lineToGuard & 0xfffffffb;
                     }
                 }
             }
            int idx, count;
            int* prevX, prevY ;

          // The old buffers are kept here because the new pixel positions overwrite the Module1
          // pointers. The segments start from the old positions, and the old buffers are freed
          // afterwards.
          prevX = Module1.lastPixelsX;
          prevY = Module1.lastPixelsY;

          if ( rozmiar > 0 )
          {
            count = rozmiar;
            int bytesX;
            // The byte size is count times four, the size of an int. Counts above 1073741823 give
            // -1, which becomes the largest uint request.
            if ((uint)count <= 1073741823u) bytesX = count * 4;
            else bytesX = -1;
            
            Module1.lastPixelsX = (int *) Module1.malloc((uint)bytesX);
            count = rozmiar;

            int bytesY;
            if ((uint)count <= 1073741823u) bytesY = count * 4;
            else bytesY = -1;
           
            Module1.lastPixelsY = (int*)Module1.malloc( (uint) bytesY);
            for (idx = 0; idx < rozmiar; idx++)
              ConvertToPixels(Module1.lastPixelsX + idx,
                    Module1.lastPixelsY + idx,
                    P[idx].x, P[idx].y);
             // Module1.lastRozmiar still holds the previous call's rozmiar here, so only points that
             // existed before get a segment.
             if (!move)
                 for (idx = 0; idx < rozmiar && idx < Module1.lastRozmiar; idx++) {
                     grafika.DrawLine(CurvePen, prevX[idx], prevY[idx], Module1.lastPixelsX[idx], Module1.lastPixelsY[idx]);
                 }
          }
          // Old buffers exist exactly when the previous call had points. A call with zero points
          // only frees them.
          if ( Module1.lastRozmiar > 0  )
           {
              Module1.free(prevX);
              Module1.free(prevY );
           }
          // This count sets how many segments the next call draws from these positions.
          Module1.lastRozmiar = rozmiar;
         }

      public unsafe void MoveTo(NativeArray* P) {
          if (Module1.size(P) > 0) {
              // move true records the positions without drawing, so the next LineTo draws each
              // point's motion from here.
              LineTo(Module1.at(P, 0), (int)Module1.size(P), true);


          }
      }
  
      protected virtual void Dispose([MarshalAs( UnmanagedType.U1)] bool disposing) {
          // Only an explicit Dispose releases the pens, brushes, font, bitmap and LineTo buffers.
          // The disposing false path does nothing.
          if (disposing)
          {
              ReleaseResources();
          }
      }

      public void Dispose() {
          // After the resources have been released, the garbage collector does not need to
          // finalize this object.
          Dispose(true);
          GC.SuppressFinalize(this);
      }

  }
