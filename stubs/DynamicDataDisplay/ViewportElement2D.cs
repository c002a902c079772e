// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Base of a chart element drawn in the viewport. Plotter2D is set while the element is among a
    /// plotter's children. OnRenderCore is never called: nothing is drawn.
    /// </summary>
    public abstract class ViewportElement2D : FrameworkElement
    {
        protected bool ManualTranslate { get; set; }

        public Plotter2D Plotter2D { get; internal set; }

        public Viewport2D Viewport
        {
            get { return Plotter2D == null ? null : Plotter2D.Viewport; }
        }

        protected void Update()
        {
            UpdateCore();
        }

        protected virtual void UpdateCore()
        {
        }

        protected abstract void OnRenderCore(DrawingContext dc, RenderState state);
    }

    public class RenderState
    {
    }
}
