using System;
using System.Drawing;
using System.Windows.Forms;
using Native;

// A sine curve and a polyline through a few points. Left drag on a point moves it, a middle click
// inserts a point or removes the one clicked, left drag elsewhere zooms and right drag pans.
unsafe class Program : Form
{
    readonly PlotWindow plot = new PlotWindow();
    readonly PictureBox box = new PictureBox { Dock = DockStyle.Fill };
    readonly NativeArray* points = (NativeArray*)Module1.malloc((uint)sizeof(NativeArray));

    static double Sine(double x) { return Math.Sin(x); }

    Program()
    {
        Text = "PlotWindow";
        ClientSize = new Size(640, 480);
        Controls.Add(box);
        *points = new NativeArray();
        for (double x = -1.5; x < 2; x++) Module1.push_back(points, new FixedBlock { x = x, y = Math.Sin(x) });
        box.Paint += OnPaint;
        box.MouseDown += OnMouseDown;
        box.MouseMove += OnMouseMove;
        Disposed += (sender, e) => plot.Dispose();
    }

    void OnPaint(object sender, PaintEventArgs e)
    {
        plot.Initialize(e);
        plot.Clear();
        plot.PlotFunction(&Sine, Color.Red);
        plot.Lamana(points);
        plot.Punkty(points);
    }

    void OnMouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Middle) plot.UsunWstawPunkt(e.X, e.Y, points);
        else if (e.Button == MouseButtons.Left) plot.ZmienPunkt(e.X, e.Y, 0, points);
        plot.SkalaMouseDown(e);
        box.Invalidate();
    }

    void OnMouseMove(object sender, MouseEventArgs e)
    {
        bool moved = e.Button == MouseButtons.Left && plot.ZmienPunkt(e.X, e.Y, 1, points) != -1;
        if (moved || plot.SkalaMouseMove(e)) box.Invalidate();
    }

    [STAThread]
    static void Main() { Application.Run(new Program()); }
}
