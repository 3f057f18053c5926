using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Utilities;

namespace Engine
{
	/// <summary>
	/// The render state with the engine's named blend modes, screen corner projection and a scope
	/// that sets and restores blend and depth state.
	/// </summary>
	public class BlendModes : RenderState
	{
		/// <summary>
		/// Blend equations. Fab is the source factor (alpha), AB both colours, DestZero keeps the
		/// destination alpha at 0. BiV/BJh/BJI/BiY/BiR/BJi are the particle blends: alpha,
		/// additive, additive by alpha, opaque, multiply, screen.
		/// </summary>
		public enum BlendMode
		{
			d_blendStateDefault,
			d_blendStateTransparent,
			d_blendStateAdd,
			d_blendStateMaxAB,
			d_blendStateMinAB,
			d_blendStateAlphaDestZero,
			d_blendStateAlphaOne,
			d_blendStateMaxAB_Add,
			d_blendStateMaxFab,
			d_blendStateMinFab,
			d_blendStateFade,
			d_blendStateAlphaMaxAB,
			d_blendStateMaxFabAlphaDestZero,
			d_blendStateMinFabAlphaDestZero,
			d_blendStateAlphaMaxFab,
			d_blendStateAlphaMinFab,
			d_blendStateAlphaAdd,
			d_blendStateAlphaMaxFabAlphaDestZero,
			d_blendStateAlphaMinFabAlphaDestZero,
			d_blendStateAlphaFade,
			BiV,
			BJh,
			BJI,
			BiY,
			BiR,
			BJi
		}

		/// <summary>Four projected corners of a rectangle on the screen, in layout units.</summary>
		public struct ScreenCornerPoints
		{
			public Vector3 TopLeft;
			public Vector3 TopRight;
			public Vector3 BottomLeft;
			public Vector3 BottomRight;
		}

		/// <summary>
		/// Sets the blend (and, with depth, the depth test) for its lifetime, then puts the
		/// previous ones back.
		/// </summary>
		public sealed class RenderScope : IDisposable
		{
			private readonly BlendModes modes;
			private readonly BlendState previousBlend;
			private readonly bool previousDepth;
			private readonly bool pushed;

			public RenderScope(BlendModes modes, bool alphaBlend, bool pushWorld, bool depthTest)
			{
				this.modes = modes;
				if (modes == null)
				{
					return;
				}
				previousBlend = modes.CurrentBlend;
				previousDepth = modes.M();
				modes.SetBlendState(alphaBlend ? BlendState.NonPremultiplied : BlendState.Opaque);
				modes.C(depthTest);
				pushed = modes.f(pushWorld);
			}

			public void Dispose()
			{
				if (modes == null)
				{
					return;
				}
				if (pushed)
				{
					modes.aL();
				}
				modes.SetBlendState(previousBlend);
				modes.C(previousDepth);
			}
		}

		public BlendModes(RenderHost host) : base(host.GraphicsDevice, host.ScreenMetrics)
		{
		}

		/// <summary>A viewport over the rectangle, in window pixels.</summary>
		public static Viewport CreateViewport(float x, float y, float width, float height)
		{
			return new Viewport((int)x, (int)y, Math.Max(1, (int)width), Math.Max(1, (int)height));
		}

		public void a(BlendMode mode)
		{
			SetBlendState(ToBlendState(mode));
		}

		public void SetBlendMode(BlendMode mode)
		{
			a(mode);
		}

		public void ResetBlendMode()
		{
			a(BlendMode.d_blendStateDefault);
		}

		/// <summary>
		/// The corners of the layout screen projected to the plane at the given depth through the
		/// current world, view and projection, in layout units.
		/// </summary>
		public ScreenCornerPoints a(float depth)
		{
			Matrix toScreen = ag() * aF() * aE();
			Matrix inverse = Matrix.Invert(toScreen);
			return new ScreenCornerPoints
			{
				TopLeft = Corner(inverse, -1f, 1f, depth),
				TopRight = Corner(inverse, 1f, 1f, depth),
				BottomLeft = Corner(inverse, -1f, -1f, depth),
				BottomRight = Corner(inverse, 1f, -1f, depth)
			};
		}

		private static Vector3 Corner(Matrix inverse, float x, float y, float depth)
		{
			return Vector3.Transform(new Vector3(x, y, depth), inverse);
		}

		private static readonly BlendState Max = new BlendState { ColorBlendFunction = BlendFunction.Max, AlphaBlendFunction = BlendFunction.Max, ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.One, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One };
		private static readonly BlendState Min = new BlendState { ColorBlendFunction = BlendFunction.Min, AlphaBlendFunction = BlendFunction.Min, ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.One, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One };
		private static readonly BlendState AlphaDestZero = new BlendState { ColorSourceBlend = Blend.SourceAlpha, ColorDestinationBlend = Blend.InverseSourceAlpha, AlphaSourceBlend = Blend.Zero, AlphaDestinationBlend = Blend.Zero };
		private static readonly BlendState AlphaOne = new BlendState { ColorSourceBlend = Blend.SourceAlpha, ColorDestinationBlend = Blend.One, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One };
		private static readonly BlendState Multiply = new BlendState { ColorSourceBlend = Blend.DestinationColor, ColorDestinationBlend = Blend.Zero, AlphaSourceBlend = Blend.DestinationAlpha, AlphaDestinationBlend = Blend.Zero };
		private static readonly BlendState Screen = new BlendState { ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.InverseSourceColor, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.InverseSourceAlpha };
		private static readonly BlendState Fade = new BlendState { ColorSourceBlend = Blend.Zero, ColorDestinationBlend = Blend.InverseSourceAlpha, AlphaSourceBlend = Blend.Zero, AlphaDestinationBlend = Blend.InverseSourceAlpha };

		private static BlendState ToBlendState(BlendMode mode)
		{
			switch (mode)
			{
				case BlendMode.d_blendStateAdd:
				case BlendMode.d_blendStateMaxAB_Add:
				case BlendMode.BJh:
					return BlendState.Additive;
				case BlendMode.d_blendStateAlphaAdd:
				case BlendMode.d_blendStateAlphaOne:
				case BlendMode.BJI:
					return AlphaOne;
				case BlendMode.d_blendStateMaxAB:
				case BlendMode.d_blendStateMaxFab:
				case BlendMode.d_blendStateAlphaMaxAB:
				case BlendMode.d_blendStateAlphaMaxFab:
				case BlendMode.d_blendStateMaxFabAlphaDestZero:
				case BlendMode.d_blendStateAlphaMaxFabAlphaDestZero:
					return Max;
				case BlendMode.d_blendStateMinAB:
				case BlendMode.d_blendStateMinFab:
				case BlendMode.d_blendStateAlphaMinFab:
				case BlendMode.d_blendStateMinFabAlphaDestZero:
				case BlendMode.d_blendStateAlphaMinFabAlphaDestZero:
					return Min;
				case BlendMode.d_blendStateAlphaDestZero:
					return AlphaDestZero;
				case BlendMode.d_blendStateFade:
				case BlendMode.d_blendStateAlphaFade:
					return Fade;
				case BlendMode.BiY:
					return BlendState.Opaque;
				case BlendMode.BiR:
					return Multiply;
				case BlendMode.BJi:
					return Screen;
				default:
					return BlendState.NonPremultiplied;
			}
		}
	}
}
