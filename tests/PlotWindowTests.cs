/*
 * xUnit tests that give each PlotWindow a Bitmap through PaintEventArgs, draw or feed mouse input,
 * then check pixel colours, pixel/world conversions or the contents of NativeArrays. The helpers
 * build the window (Initialize then Clear), pack coordinates into a NativeArray through
 * Module1.push_back and compare colours by ARGB. Picking calls with Co 0 and dragging calls with
 * Co 1 share Module1's static picked indices, so within a test a pick must come before its drag.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Native;
using Xunit;

// Module1's static locals are shared by every PlotWindow.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each window is 200 x 200 pixels over the default -2..2 on both axes: 50 pixels a unit, the
// origin at pixel (100, 100) and y = 1 at row 50.
public unsafe class PlotWindowTests
{
    static PaintEventArgs Paint(Bitmap bmp)
    {
        // The clip rectangle spans the whole bitmap, so Initialize sees the full window; the
        // partial repaint test passes a smaller one.
        return new PaintEventArgs(Graphics.FromImage(bmp), new Rectangle(0, 0, bmp.Width, bmp.Height));
    }

    /// <summary>
    /// Painted treats every non-white pixel as drawn, so the tests expect Clear to leave the window
    /// white.
    /// </summary>
    static PlotWindow Window(Bitmap bmp)
    {
        var pw = new PlotWindow();
        pw.Initialize(Paint(bmp));
        pw.Clear();
        return pw;
    }

    /// <summary>
    /// Compares ARGB values because Color equality also compares names, and a named colour never
    /// equals a colour read back from a pixel.
    /// </summary>
    static bool Is(Bitmap bmp, int x, int y, Color c) { return bmp.GetPixel(x, y).ToArgb() == c.ToArgb(); }

    static List<Point> Painted(Bitmap bmp)
    {
        var res = new List<Point>();
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
                if (!Is(bmp, x, y, Color.White)) res.Add(new Point(x, y));
        return res;
    }

    /// <summary>
    /// Consecutive values become the x and y of one point; the returned struct copy keeps res's
    /// storage pointers.
    /// </summary>
    static NativeArray Points(params double[] xy)
    {
        var res = new NativeArray();
        for (int i = 0; i < xy.Length; i += 2) Module1.push_back(&res, new FixedBlock { x = xy[i], y = xy[i + 1] });
        return res;
    }

    static void AssertAt(NativeArray* P, uint i, double x, double y)
    {
        // Nine decimal places absorb rounding from the pixel to world conversions.
        Assert.Equal(x, Module1.at(P, i)->x, 9);
        Assert.Equal(y, Module1.at(P, i)->y, 9);
    }

    static MouseEventArgs Mouse(MouseButtons button, int x, int y) { return new MouseEventArgs(button, 1, x, y, 0); }

    static double Square(double x) { return x * x; }

    [Fact]
    public void DrawsToThePaintGraphicsOrThroughTheBackBitmap()
    {
        var screen = new Bitmap(200, 200);
        var p = Points(0, 0);
        // World (0, 0) maps to the origin pixel (100, 100).
        Window(screen).Punkty(&p, Color.Red);
        Assert.True(Is(screen, 100, 100, Color.Red));

        // A repaint of part of the window keeps the whole window's scale.
        var part = Graphics.FromImage(screen = new Bitmap(200, 200));
        part.SetClip(new Rectangle(90, 90, 20, 20));
        var partial = new PlotWindow();
        partial.Initialize(new PaintEventArgs(part, new Rectangle(90, 90, 20, 20)));
        partial.Punkty(&p, Color.Red);
        Assert.True(Is(screen, 100, 100, Color.Red));

        var pw = new PlotWindow();
        foreach (int size in new[] { 200, 120 })
        {
            screen = new Bitmap(size, size);
            // With false, drawing is expected to go to a back bitmap, so the screen pixel stays 0
            // (a new Bitmap is transparent black) until CopyToScreen; the 120 pixel pass checks
            // that reuse after a size change keeps the centre at 60.
            pw.Initialize(Paint(screen), false);
            pw.Clear();
            pw.Punkty(&p, Color.Red);
            Assert.Equal(0, screen.GetPixel(size / 2, size / 2).ToArgb());
            pw.CopyToScreen();
            Assert.True(Is(screen, size / 2, size / 2, Color.Red));
            Assert.True(Is(screen, 1, 1, Color.White));
        }
    }

    [Fact]
    public void SkalaKeepsAnEmptyOrReversedAxisAndSquaresAxes()
    {
        var pw = Window(new Bitmap(200, 100));
        // A 200 x 100 bitmap gives 50 pixels a unit across and 25 down: x 1 is 100 + 50 = 150, y 1
        // is 50 - 25 = 25.
        Assert.Equal(150, pw.ToPixelX(1));
        Assert.Equal(25, pw.ToPixelY(1));
        Assert.Equal(-1.0, pw.ToWorldX(50));
        Assert.Equal(1.0, pw.ToWorldY(25));
        // The y range 1..1 is empty, so y is expected to keep its scale and y 1 stays at row 25.
        pw.Skala(0, 4, 1, 1);
        Assert.Equal(0, pw.ToPixelX(0));
        Assert.Equal(25, pw.ToPixelY(1));
        // The reversed x range keeps x 0 at pixel 0; y -1..1 over 100 rows puts y 0 at row 50.
        pw.Skala(3, 2, -1, 1);
        Assert.Equal(0, pw.ToPixelX(0));
        Assert.Equal(50, pw.ToPixelY(0));
        // Square axes are expected to equalise both scales while keeping the centre at (100, 50).
        pw.SquareAxes = true;
        pw.Skala(-2, 2, -2, 2);
        Assert.Equal(pw.PixelsPerUnitX(), pw.PixelsPerUnitY(), 9);
        Assert.Equal(100, pw.ToPixelX(0));
        Assert.Equal(50, pw.ToPixelY(0));
    }

    [Fact]
    public void RightDragPansAndOtherButtonsLeaveTheView()
    {
        var pw = Window(new Bitmap(200, 200));
        // Dragging from (100, 100) to (125, 75) shifts the origin by 25 right and 25 up.
        Assert.True(pw.SkalaMouseDown(Mouse(MouseButtons.Right, 100, 100)));
        Assert.True(pw.SkalaMouseMove(Mouse(MouseButtons.Right, 125, 75)));
        Assert.Equal(125, pw.ToPixelX(0));
        Assert.Equal(75, pw.ToPixelY(0));
        Assert.False(pw.SkalaMouseMove(Mouse(MouseButtons.Middle, 150, 150)));
        Assert.Equal(125, pw.ToPixelX(0));
    }

    [Theory]
    [InlineData(0, 0.0)] // about the origin
    [InlineData(1, 2.0)] // about the window centre
    [InlineData(2, 1.0)] // about (FixedX, FixedY)
    public void LeftDragZoomsAboutTheCentreThatSrodekChooses(int srodek, double centre)
    {
        var pw = Window(new Bitmap(200, 200));
        pw.Skala(0, 4, 0, 4);
        pw.srodek = srodek;
        pw.FixedX = pw.FixedY = 1;
        // After Skala(0, 4, 0, 4) the centres are the origin, the window centre 2 and the fixed
        // point 1; a drag of 10 right and 10 up is expected to change the scale from 50 to 50 /
        // 0.75, about 66.7 pixels a unit, keeping the chosen centre within one pixel.
        int x = pw.ToPixelX(centre), y = pw.ToPixelY(centre);
        pw.SkalaMouseDown(Mouse(MouseButtons.Left, 100, 100));
        Assert.True(pw.SkalaMouseMove(Mouse(MouseButtons.Left, 110, 90)));
        Assert.InRange(pw.ToPixelX(centre), x - 1, x + 1);
        Assert.InRange(pw.ToPixelY(centre), y - 1, y + 1);
        Assert.Equal(50 / 0.75, pw.PixelsPerUnitX(), 6);
    }

    [Fact]
    public void PunktyFillsACircleOfRadiusPromienAndRestoresTheBrush()
    {
        var bmp = new Bitmap(200, 200);
        var pw = Window(bmp);
        var p = Points(0, 0);
        // Radius 5 about (100, 100): pixels 3 away are inside, (104, 104) at about 5.66 and (107,
        // 100) at 7 are outside.
        pw.promien = 5;
        pw.Punkty(&p, Color.Red);
        Assert.True(Is(bmp, 103, 100, Color.Red));
        Assert.True(Is(bmp, 100, 97, Color.Red));
        Assert.True(Is(bmp, 104, 104, Color.White));
        Assert.True(Is(bmp, 107, 100, Color.White));
        // The brush colour is expected to be green again after a red draw.
        Assert.Equal(Color.Green.ToArgb(), pw.brushPunky.Color.ToArgb());
    }

    [Fact]
    public void BarsAndLinieSpanZakres()
    {
        var bmp = new Bitmap(200, 200);
        var pw = Window(bmp);
        // Two values over Zakres 1.5 give bars 0.75 units, 37.5 pixels, wide; the interior pixel
        // (160, 75) is expected white, so only the outlines are drawn.
        pw.Zakres = 1.5;
        double* values = stackalloc double[] { 0.5, 1 };
        var v = new NativeDoubleArray { first = values, last = values + 2, end = values + 2 };

        pw.DrawBars(&v, Color.Red); // over 0..0.75 and 0.75..1.5, to y 0.5 and 1
        Assert.True(Is(bmp, 120, 75, Color.Red));
        Assert.True(Is(bmp, 160, 50, Color.Red));
        Assert.True(Is(bmp, 175, 60, Color.Red));
        Assert.True(Is(bmp, 160, 75, Color.White));

        pw.Clear();
        // Discrete bars are vertical lines at x 0 and 0.75 (pixel 137.5), with nothing at the
        // right end 175.
        pw.DrawDiscreteBars(&v, Color.Red); // at x 0 and 0.75
        Assert.True(Is(bmp, 100, 80, Color.Red));
        Assert.True(Is(bmp, 100, 70, Color.White));
        Assert.True(Is(bmp, 137, 60, Color.Red));
        Assert.True(Is(bmp, 175, 60, Color.White));

        pw.Clear();
        // v points at the stack buffer, so changing values changes what Linie reads.
        values[0] = 1;
        pw.Linie(&v, Color.Red); // from (0, 1) to (1.5, 1)
        Assert.True(Is(bmp, 170, 50, Color.Red));
        Assert.True(Is(bmp, 180, 50, Color.White));
    }

    [Fact]
    public void LamanaLiniePKAndLiniePWOverNativeArrays()
    {
        var bmp = new Bitmap(200, 200);
        var pw = Window(bmp);
        var p = Points(0, 0, 1, 0);
        var k = Points(0, 1);
        var w = Points(0, -1, 0, -1);
        pw.Lamana(&p, Color.Red);
        Assert.True(Is(bmp, 125, 100, Color.Red));
        pw.Clear();
        pw.LiniePK(&p, &k, Color.Red); // K is shorter: only P[0] to K[0]
        Assert.True(Is(bmp, 100, 75, Color.Red));
        // Every painted pixel lying in column 100 shows that P[1] got no segment.
        Assert.All(Painted(bmp), px => Assert.Equal(100, px.X));
        // Each P[i] is expected to be joined to P[i] + W[i]: (0, 0) to (0, -1) and (1, 0) to (1,
        // -1), both crossing row 125.
        pw.LiniePW(&p, &w, Color.Red);
        Assert.True(Is(bmp, 100, 125, Color.Red));
        Assert.True(Is(bmp, 150, 125, Color.Red));
    }

    [Fact]
    public void LineToJoinsEachPointsLastPositionToItsNewOne()
    {
        var bmp = new Bitmap(200, 200);
        var pw = Window(bmp);
        var p = Points(0, 0);
        // MoveTo only records positions; the second call replaces (0, 0) with (1, 0) and nothing
        // is painted.
        pw.MoveTo(&p);
        Module1.at(&p, 0)->x = 1;
        pw.MoveTo(&p);
        Assert.Empty(Painted(bmp));
        Module1.at(&p, 0)->y = 1;
        Module1.push_back(&p, new FixedBlock { x = -1, y = -1 });
        pw.LineTo(&p, Color.Red); // (1, 0) to (1, 1) only: the new point has no last position
        Assert.True(Is(bmp, 150, 75, Color.Red));
        Assert.All(Painted(bmp), px => Assert.Equal(150, px.X));
    }

    [Fact]
    public void KtoryPunktPicksTheLastPointWithinMaxOf3AndPromien()
    {
        var pw = Window(new Bitmap(200, 200));
        // With promien 1 the pick distance is 3: a click at 101 is 1 and 2 pixels away, so the
        // later index wins; 97 is 3 from point 0 and 6 from point 1; 96 is 4 and 7 away, too far,
        // until promien 7 covers both.
        var p = Points(0, 0, 0.0625, 0); // pixels 100 and 103
        int nr;
        pw.promien = 1;
        Assert.True(pw.KtoryPunkt(&nr, 101, 100, &p));
        Assert.Equal(1, nr);
        Assert.True(pw.KtoryPunkt(&nr, 97, 100, &p));
        Assert.Equal(0, nr);
        Assert.False(pw.KtoryPunkt(&nr, 96, 100, &p));
        Assert.Equal(-1, nr);
        pw.promien = 7;
        Assert.True(pw.KtoryPunkt(&nr, 96, 100, &p));
        Assert.Equal(1, nr);
    }

    [Fact]
    public void FunZiarnaSnapsToTheNearestMultipleAndUstawPromienXScales()
    {
        var pw = Window(new Bitmap(200, 200));
        // 1.3 / 0.5 = 2.6 snaps to 3, giving 1.5; -1.2 / 0.5 = -2.4 snaps to -2, giving -1; step 0
        // returns the value unchanged.
        Assert.Equal(1.5, pw.FunZiarna(0.5, 1.3));
        Assert.Equal(-1.0, pw.FunZiarna(0.5, -1.2));
        Assert.Equal(1.3, pw.FunZiarna(0, 1.3));
        // 0.25 units at 50 pixels a unit is 12.5 pixels, expected as 12.
        pw.UstawPromienX(0.25);
        Assert.Equal(12, pw.promien);
    }

    [Fact]
    public void PlotFunctionDrawsTheCurveFromAToB()
    {
        var bmp = new Bitmap(200, 200);
        var pw = Window(bmp);
        pw.PlotFunction(&Square, Color.Red);
        Assert.True(Is(bmp, 150, 50, Color.Red));
        Assert.True(Is(bmp, 150, 150, Color.White));
        pw.Clear();
        // Limiting the curve to 0..1 keeps every pixel between columns 100 and 150; the curve pen
        // is expected to stay blue.
        pw.PlotFunction(&Square, 0, 1, Color.Red);
        Assert.True(Is(bmp, 150, 50, Color.Red));
        Assert.All(Painted(bmp), px => Assert.InRange(px.X, 100, 150));
        Assert.Equal(Color.Blue.ToArgb(), pw.CurvePen.Color.ToArgb());
    }

    [Fact]
    public void UsunWstawPunktInsertsAtTheClickOrRemovesTheClickedPoint()
    {
        var pw = Window(new Bitmap(200, 200));
        var p = new NativeArray();
        // On an empty array, a click at world (1, 1) inserts index 0 and a click at (-1, -1) index
        // 1; clicking (1, 1) again removes point 0.
        Assert.Equal(0, pw.UsunWstawPunkt(150, 50, &p));
        Assert.Equal(1, pw.UsunWstawPunkt(50, 150, &p));
        Assert.Equal(0, pw.UsunWstawPunkt(150, 50, &p));
        Assert.Equal(1u, Module1.size(&p));
        AssertAt(&p, 0, -1, -1);
        pw.SeedX = 0.5;
        // With SeedX 0.5 the x 1.24 snaps to 1 and row 100 gives y 0.
        Assert.Equal(1, pw.UsunWstawPunkt(162, 100, &p)); // x 1.24
        AssertAt(&p, 1, 1, 0);
    }

    [Fact]
    public void ZmienPunktMovesThePickedPointOnly()
    {
        var pw = Window(new Bitmap(200, 200));
        var p = Points(0, 0, 1, 0);
        // Co 0 picks point 0 at (100, 100); Co 1 moves it to (0, 1). A miss then makes the
        // following drag return -1 and change nothing.
        Assert.Equal(0, pw.ZmienPunkt(100, 100, 0, &p));
        Assert.Equal(0, pw.ZmienPunkt(100, 50, 1, &p));
        AssertAt(&p, 0, 0, 1);
        AssertAt(&p, 1, 1, 0);
        Assert.Equal(-1, pw.ZmienPunkt(20, 20, 0, &p));
        Assert.Equal(-1, pw.ZmienPunkt(30, 30, 1, &p));
        AssertAt(&p, 0, 0, 1);
    }

    [Fact]
    public void ZmienWektorDragsTheTipOrTheWholeVector()
    {
        var pw = Window(new Bitmap(200, 200));
        var p = Points(0, 0);
        var w = Points(1, 0);
        // The tip is P + W = (1, 0); dragging it changes only W. Picking the start then moves P
        // while W stays, shifting the whole vector.
        Assert.Equal(0, pw.ZmienWektor(150, 100, 0, &p, &w)); // the tip
        Assert.Equal(0, pw.ZmienWektor(150, 50, 1, &p, &w));
        AssertAt(&p, 0, 0, 0);
        AssertAt(&w, 0, 1, 1);
        Assert.Equal(0, pw.ZmienWektor(100, 100, 0, &p, &w)); // the start
        Assert.Equal(0, pw.ZmienWektor(50, 100, 1, &p, &w));
        AssertAt(&p, 0, -1, 0);
        AssertAt(&w, 0, 1, 1);
    }
}
