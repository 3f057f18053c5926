namespace Utilities
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Engine;

    /// <summary>
    /// The MonoGame game that owns the window, the graphics device and the content manager, and
    /// hands the render objects (Metrics, BlendModes) to the text renderer and the engine.
    /// </summary>
    public abstract class RenderHost : Game
    {
        public enum RenderMode
        {
            Default
        }

        public delegate void HostUpdateHandler();

        protected readonly GraphicsDeviceManager deviceManager;

        private HostUpdateHandler updateHandlers;

        private RenderMode renderMode = RenderMode.Default;

        /// <summary>
        /// The screen metrics (virtual 640x480 space mapped onto the window).
        /// </summary>
        public Metrics ScreenMetrics;

        /// <summary>
        /// The render state and blend modes; null until the graphics device exists.
        /// </summary>
        public BlendModes RenderState;

        protected RenderHost()
        {
            deviceManager = new GraphicsDeviceManager(this);
        }

        public Metrics T()
        {
            return ScreenMetrics;
        }

        public RenderState t()
        {
            return RenderState;
        }

        public ContentManager U()
        {
            return Content;
        }

        public RenderMode aQ()
        {
            return renderMode;
        }

        /// <summary>
        /// Registers a handler raised after every resize and device reset.
        /// </summary>
        public void A(HostUpdateHandler handler)
        {
            updateHandlers += handler;
        }

        public void a(HostUpdateHandler handler)
        {
            updateHandlers -= handler;
        }

        protected void RaiseHostUpdate()
        {
            updateHandlers?.Invoke();
        }

        public bool IsFullscreen()
        {
            return deviceManager.IsFullScreen;
        }
    }
}
