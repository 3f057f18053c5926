namespace Utilities
{
	using System;
	using System.Collections.Generic;
	using Engine;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// The graphics state the engine draws with: one SpriteBatch (text and sprites, in window
	/// pixels), one BasicEffect (textured and coloured triangles) with its world transform stack,
	/// the camera, the lights, the blend, depth and clear settings. The batch is opened on demand
	/// and closed before any triangles are drawn, so sprites and triangles keep their order.
	/// Screen drawing uses the identity projection: x and y from -1 to 1, y up.
	/// </summary>
	public class RenderState
	{
		private struct SavedState
		{
			public Matrix World;
			public BlendState Blend;
			public bool DepthTest;
			public bool Lighting;
			public bool Camera;
			public Viewport Viewport;
		}

		public readonly GraphicsDevice Device;
		public readonly Metrics Metrics;
		private readonly SpriteBatch batch;
		private readonly Stack<Matrix> worldStack = new Stack<Matrix>();
		private readonly Stack<SavedState> savedStates = new Stack<SavedState>();
		private readonly Stack<int> drawDepths = new Stack<int>();
		private bool batchActive;
		private bool effectBatch;
		private Matrix world = Matrix.Identity;
		private bool cameraEnabled;
		private bool depthTest;
		private bool lighting;
		private BlendState blend = BlendState.NonPremultiplied;
		private Texture2D texture;
		private ColourRGB clearColour = new ColourRGB(0f, 0f, 0f);
		private bool smoothing = true;
		private readonly Stack<Vector3[]> cameraStack = new Stack<Vector3[]>();
		private bool pointLighting;
		private readonly PointLight[] pointLights = new PointLight[2];

		private Vector3 lookFrom = new Vector3(0f, -10f, 10f);
		private Vector3 lookAt = Vector3.Zero;
		private Vector3 lookUp = Vector3.UnitZ;
		private float fieldOfView = MathHelper.PiOver4;
		private float aspect = 4f / 3f;
		private float nearPlane = 0.1f;
		private float farPlane = 200f;
		private float zoom = 1f;
		private Vector2 offset;

		/// <summary>The textured, vertex-coloured effect triangles and fonts are drawn with.</summary>
		public readonly BasicEffect Effect;

		public RenderState(GraphicsDevice device, Metrics metrics)
		{
			Device = device;
			Metrics = metrics;
			batch = new SpriteBatch(device);
			Effect = new BasicEffect(device) { VertexColorEnabled = true, TextureEnabled = false, LightingEnabled = false };
		}

		/// <summary>Window pixels per layout unit.</summary>
		public Vector2 MP
		{
			get { return new Vector2(Metrics.ScaleX, Metrics.ScaleY); }
		}

		// Sprite batch

		private readonly RasterizerState Scissored = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };

		/// <summary>
		/// The sprite batch, opened if it is not open yet: in window pixels, or after E() through
		/// Effect, drawing at once so each draw takes the world transform of its moment.
		/// </summary>
		public SpriteBatch A()
		{
			if (!batchActive)
			{
				batch.Begin(effectBatch ? SpriteSortMode.Immediate : SpriteSortMode.Deferred, blend, Sampler, DepthStencilState.None, Scissored, effectBatch ? Effect : null);
				batchActive = true;
			}
			return batch;
		}

		/// <summary>Draws and closes the sprite batch if it is open; the next one is in window pixels.</summary>
		public void Flush()
		{
			if (batchActive)
			{
				batch.End();
				batchActive = false;
			}
			effectBatch = false;
		}

		public bool IsDrawing()
		{
			return batchActive;
		}

		public bool IsBatching()
		{
			return batchActive;
		}

		/// <summary>Opens the sprite batch; true when this call opened it.</summary>
		public bool EnsureBegun()
		{
			bool wasOpen = batchActive;
			A();
			return !wasOpen;
		}

		public void Begin()
		{
			A();
		}

		public void End()
		{
			Flush();
		}

		/// <summary>Flushes the batch for drawing of another kind; true when it was open.</summary>
		public bool Suspend(bool suspend)
		{
			return suspend && q();
		}

		public void SetSuspended(bool suspended)
		{
			if (suspended)
			{
				Flush();
			}
		}

		public void Resume()
		{
			A();
		}

		/// <summary>Flushes the batch and opens it again, with the default blend and no depth test unless kept.</summary>
		public void Restart(bool keepBlend, bool keepDepth)
		{
			Flush();
			blend = keepBlend ? blend : BlendState.NonPremultiplied;
			depthTest = keepDepth && depthTest;
			A();
		}

		// Smoothing

		private SamplerState Sampler
		{
			get { return smoothing ? SamplerState.LinearClamp : SamplerState.PointClamp; }
		}

		/// <summary>Turns texture smoothing off; true when it was on.</summary>
		public bool Disable()
		{
			bool wasOn = smoothing;
			Flush();
			smoothing = false;
			return wasOn;
		}

		public void Enable()
		{
			Flush();
			smoothing = true;
		}

		/// <summary>Opens the sprite batch when begin is set; true when this call opened it.</summary>
		public bool BeginBatch(bool begin)
		{
			return begin && EnsureBegun();
		}

		public void EndBatch()
		{
			Flush();
		}

		/// <summary>Whether the sprite batch was open; it is flushed so the caller starts clean.</summary>
		public bool q()
		{
			bool wasOpen = batchActive;
			Flush();
			return wasOpen;
		}

		/// <summary>Opens (true) or flushes (false) the sprite batch for a run of drawing.</summary>
		public void b(bool begin)
		{
			if (begin)
			{
				drawDepths.Push(worldStack.Count);
				A();
			}
			else
			{
				Flush();
				int depth = drawDepths.Count > 0 ? drawDepths.Pop() : 0;
				while (worldStack.Count > depth)
				{
					world = worldStack.Pop();
				}
			}
		}

		/// <summary>Flushes the sprite batch and drops the bound texture.</summary>
		public void p()
		{
			Flush();
			texture = null;
		}

		public void BeginDraw()
		{
			Flush();
		}

		public void EndDraw()
		{
			p();
		}

		// World transform

		/// <summary>Pushes the world transform; true when it was pushed.</summary>
		public bool f(bool push)
		{
			if (!push)
			{
				return false;
			}
			worldStack.Push(world);
			return true;
		}

		public bool e(bool push)
		{
			return f(push);
		}

		public bool G(bool push)
		{
			return f(push);
		}

		public bool Q()
		{
			return f(true);
		}

		public void k()
		{
			f(true);
		}

		/// <summary>Pops the world transform pushed last.</summary>
		public void aL()
		{
			Flush();
			if (worldStack.Count > 0)
			{
				world = worldStack.Pop();
			}
		}

		public void L()
		{
			aL();
		}

		public Matrix ag()
		{
			return world;
		}

		public Matrix aG()
		{
			return world;
		}

		public void B(ref Matrix m)
		{
			world = m;
		}

		public void SetWorldMatrix(ref Matrix m)
		{
			world = m;
		}

		public void A(Matrix m)
		{
			world = m;
		}

		public void ResetWorldMatrix()
		{
			world = Matrix.Identity;
		}

		/// <summary>Moves the world origin to the point, seen through the camera (the camera goes on).</summary>
		public void B(float x, float y, float z)
		{
			B(new Vector3(x, y, z));
		}

		public void B(Vector3 position)
		{
			EnableCamera(true);
			world = Matrix.CreateTranslation(position);
		}

		/// <summary>Rotates by the angles (radians about x, y, z) about the world origin.</summary>
		public void A(float x, float y, float z)
		{
			world = Matrix.CreateRotationX(x) * Matrix.CreateRotationY(y) * Matrix.CreateRotationZ(z);
		}

		/// <summary>Places the world origin at the position, rotated by the angles (radians).</summary>
		public void A(Vector3 position, Vector3 angles)
		{
			world = Matrix.CreateRotationX(angles.X) * Matrix.CreateRotationY(angles.Y) * Matrix.CreateRotationZ(angles.Z) * Matrix.CreateTranslation(position);
		}

		// Whole-state save and restore

		/// <summary>Saves the world transform, blend, depth, lighting, camera and viewport.</summary>
		public bool j()
		{
			savedStates.Push(new SavedState { World = world, Blend = blend, DepthTest = depthTest, Lighting = lighting, Camera = cameraEnabled, Viewport = Device.Viewport });
			return true;
		}

		public void i()
		{
			if (savedStates.Count == 0)
			{
				return;
			}
			Flush();
			SavedState s = savedStates.Pop();
			world = s.World;
			blend = s.Blend;
			depthTest = s.DepthTest;
			lighting = s.Lighting;
			cameraEnabled = s.Camera;
			Device.Viewport = s.Viewport;
		}

		// Camera

		/// <summary>Turns lighting off for unlit drawing; true when it was on (u() turns it on again).</summary>
		public bool W()
		{
			bool wasLit = lighting;
			lighting = false;
			return wasLit;
		}

		public void u()
		{
			lighting = true;
		}

		/// <summary>Ends a run of drawing: the batch is flushed.</summary>
		public void d()
		{
			Flush();
		}

		public void EnableCamera(bool enable)
		{
			Flush();
			cameraEnabled = enable;
		}

		public void DisableCamera()
		{
			EnableCamera(false);
		}

		public bool IsCameraEnabled()
		{
			return cameraEnabled;
		}

		public bool IsPerspective()
		{
			return cameraEnabled;
		}

		public void E(in Vector3 from, in Vector3 to)
		{
			SetCamera(from, to);
		}

		public void SetCamera(Vector3 from, Vector3 to)
		{
			lookFrom = from;
			lookAt = to;
		}

		/// <summary>Field of view in degrees.</summary>
		public void A(float fieldOfViewDegrees, bool update)
		{
			fieldOfView = MathHelper.ToRadians(fieldOfViewDegrees);
		}

		public void B(float aspectRatio, bool update)
		{
			aspect = aspectRatio;
		}

		public void a(float aspectRatio, bool update)
		{
			aspect = aspectRatio;
		}

		public void A(float near, float far, bool update)
		{
			nearPlane = near;
			farPlane = far;
		}

		/// <summary>The far clipping distance.</summary>
		public float ak()
		{
			return farPlane;
		}

		public void SetZoom(float value, bool update)
		{
			zoom = value;
		}

		public float GetZoom()
		{
			return zoom;
		}

		public void SetOffset(float x, float y, bool update)
		{
			offset = new Vector2(x, y);
		}

		public void GetOffset(out float x, out float y)
		{
			x = offset.X;
			y = offset.Y;
		}

		/// <summary>Starts a frame of its own: the state is saved; true when it was saved.</summary>
		public bool UpdateFrame(bool start)
		{
			return start && j();
		}

		public void FinishFrame()
		{
			i();
		}

		/// <summary>Draws the following into the layout rectangle (x, y, w, h) of the screen.</summary>
		public void SetViewTransform(float x, float y, float z, float width, float height, float scale)
		{
			Dimension area = new Dimension(x, y, width * scale, height * scale);
			SetScaledViewport(in area);
		}

		public void ClearScreenInstructions()
		{
			world = Matrix.Identity;
		}

		public void CustomTransform(float x, float y, float z)
		{
			world = Matrix.CreateTranslation(x, y, z);
		}

		/// <summary>
		/// Saves the camera and moves it: from, up and the point looked at; a missing value keeps
		/// the current one.
		/// </summary>
		public void SetScreenInstruction(Vector3? from, Vector3? up, Vector3? target = null)
		{
			cameraStack.Push(new[] { lookFrom, lookAt, lookUp });
			lookFrom = from ?? lookFrom;
			lookUp = up ?? lookUp;
			lookAt = target ?? lookAt;
		}

		public void PopScreenInstruction()
		{
			if (cameraStack.Count > 0)
			{
				Vector3[] camera = cameraStack.Pop();
				lookFrom = camera[0];
				lookAt = camera[1];
				lookUp = camera[2];
			}
		}

		/// <summary>
		/// The point on the plane at height z the camera shows at the window position pos (pixels in
		/// the viewport, the device's when none is given); false when the view ray runs parallel
		/// to that plane.
		/// </summary>
		public bool ScreenSpaceToWorldSpace(in Viewport? viewportOrNull, in Vector2 pos, float z, ref Vector3 posOut)
		{
			Viewport viewport = viewportOrNull ?? Device.Viewport;
			Matrix projection = CameraProjection();
			Matrix view = CameraView();
			Vector3 near = viewport.Unproject(new Vector3(pos.X, pos.Y, 0f), projection, view, Matrix.Identity);
			Vector3 far = viewport.Unproject(new Vector3(pos.X, pos.Y, 1f), projection, view, Matrix.Identity);
			Vector3 direction = far - near;
			if (Math.Abs(direction.Z) < 1e-6f)
			{
				return false;
			}
			float t = (z - near.Z) / direction.Z;
			posOut = near + direction * t;
			return true;
		}

		public void UpdateProjection()
		{
			Flush();
		}

		/// <summary>The projection in use: the camera's, or the identity for screen drawing.</summary>
		public Matrix aE()
		{
			return cameraEnabled ? CameraProjection() : Matrix.Identity;
		}

		/// <summary>The view in use: the camera's (z up), or the identity for screen drawing.</summary>
		public Matrix aF()
		{
			return cameraEnabled ? CameraView() : Matrix.Identity;
		}

		private Matrix CameraProjection()
		{
			return Matrix.CreatePerspectiveFieldOfView(fieldOfView / zoom, aspect, nearPlane, farPlane) * Matrix.CreateTranslation(offset.X, offset.Y, 0f);
		}

		private Matrix CameraView()
		{
			return Matrix.CreateLookAt(lookFrom, lookAt, lookUp);
		}

		/// <summary>
		/// Loads the world, view and projection into the effect, unlit and textured, for sprites
		/// (text) drawn in the world through it (see A()).
		/// </summary>
		public void E()
		{
			if (!effectBatch)
			{
				Flush();
				effectBatch = true;
			}
			Effect.World = world;
			Effect.View = aF();
			Effect.Projection = aE();
			Effect.LightingEnabled = false;
			Effect.TextureEnabled = true;
			Effect.VertexColorEnabled = true;
			Effect.DiffuseColor = Vector3.One;
		}

		// Lighting

		/// <summary>Ambient light level (0 to 1).</summary>
		public void A(float ambient)
		{
			Effect.AmbientLightColor = new Vector3(ambient);
		}

		/// <summary>Turns directional lighting on.</summary>
		public void X()
		{
			lighting = true;
			pointLighting = false;
			Effect.DirectionalLight0.Enabled = true;
		}

		/// <summary>Turns point lighting on: the lights set with A(index, ...) light each vertex from their position.</summary>
		public void x()
		{
			lighting = true;
			pointLighting = true;
		}

		/// <summary>Turns lighting off.</summary>
		public void V()
		{
			lighting = false;
		}

		public void B(in ColourRGB colour)
		{
			Effect.DirectionalLight0.DiffuseColor = new Vector3(colour.R, colour.G, colour.B);
		}

		/// <summary>The main light shines from the position toward the origin.</summary>
		public void A(in Vector3 position)
		{
			a(position.X, position.Y, position.Z);
		}

		/// <summary>The direction the main light shines from.</summary>
		public void a(float x, float y, float z)
		{
			Effect.DirectionalLight0.Direction = Vector3.Normalize(-new Vector3(x, y, z));
		}

		/// <summary>
		/// Point light index (0 or 1) at the world position: its colour times the intensity, reaching
		/// as far as range and weakened with distance d by 1 / (constant + linear d + quadratic d²).
		/// </summary>
		public void A(int index, ColourRGB diffuse, ColourRGB specular, Vector3 position, float range, float intensity, float constant, float linear, float quadratic)
		{
			pointLights[index] = new PointLight { Enabled = true, Diffuse = new Vector3(diffuse.R, diffuse.G, diffuse.B) * intensity, Position = position, Range = range, Constant = constant, Linear = linear, Quadratic = quadratic };
		}

		public struct PointLight
		{
			public bool Enabled;
			public Vector3 Diffuse;
			public Vector3 Position;
			public float Range;
			public float Constant;
			public float Linear;
			public float Quadratic;
		}

		/// <summary>The light a surface at the world position, facing along the normal, gets from the ambient and the point lights.</summary>
		public static Vector3 PointLightLevel(Vector3 ambient, PointLight[] lights, Vector3 position, Vector3 normal)
		{
			Vector3 level = ambient;
			foreach (PointLight light in lights)
			{
				Vector3 toLight = light.Position - position;
				float distance = toLight.Length();
				if (!light.Enabled || distance > light.Range || distance == 0f)
				{
					continue;
				}
				float facing = Math.Max(0f, Vector3.Dot(normal, toLight) / distance);
				level += light.Diffuse * facing / (light.Constant + light.Linear * distance + light.Quadratic * distance * distance);
			}
			return level;
		}

		// Device states

		public bool M()
		{
			return depthTest;
		}

		public void C(bool enable)
		{
			Flush();
			depthTest = enable;
		}

		public bool SetDepthBuffer(bool enable)
		{
			bool previous = depthTest;
			C(enable);
			return previous;
		}

		/// <summary>
		/// Sets depth testing for the next triangles; true when a device exists. Lighting keeps its
		/// own switches (X, x, V, W, u): the board turns it off with V before this call.
		/// </summary>
		public bool A(bool depth, bool flag)
		{
			Flush();
			depthTest = depth;
			return Device != null && !Device.IsDisposed;
		}

		public bool SetStates(bool depth, bool flag)
		{
			return A(depth, flag);
		}

		public void B(bool lit)
		{
			lighting = lit;
		}

		public void F(bool depth)
		{
			C(depth);
		}

		/// <summary>True when the device can be drawn to.</summary>
		public bool R()
		{
			return Device != null && !Device.IsDisposed;
		}

		public bool Loaded()
		{
			return R();
		}

		public bool GraphicsReady()
		{
			return R();
		}

		public void SetBlendState(BlendState state)
		{
			Flush();
			blend = state;
		}

		public BlendState CurrentBlend
		{
			get { return blend; }
		}

		public void A(Texture2D value)
		{
			texture = value;
		}

		// Screen

		public void A(in ColourRGB colour)
		{
			clearColour = colour;
		}

		/// <summary>Clears the screen (colour and depth) to the clear colour.</summary>
		public void G()
		{
			Flush();
			Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(clearColour.R, clearColour.G, clearColour.B), 1f, 0);
		}

		/// <summary>Clears the screen to black, for frames with nothing to draw.</summary>
		public void H()
		{
			Flush();
			Device.Clear(Color.Black);
		}

		/// <summary>Clears the depth buffer only, so following triangles draw over earlier ones.</summary>
		public void J()
		{
			Flush();
			Device.Clear(ClearOptions.DepthBuffer, Color.Black, 1f, 0);
		}

		/// <summary>Gets ready for the 3D board: depth cleared, camera on.</summary>
		public void ao()
		{
			J();
			EnableCamera(true);
		}

		/// <summary>Ends drawing into an area (see B(in Dimension)): everything drawn, the whole window again, back to screen drawing.</summary>
		public void aS()
		{
			RestoreFullViewport();
			EnableCamera(false);
			ResetWorldMatrix();
		}

		/// <summary>A whole-unit rectangle in layout units.</summary>
		public IDimension d(float x, float y, float w, float h)
		{
			return new IDimension((int)x, (int)y, (int)w, (int)h);
		}

		// Viewport

		public Viewport GetViewport()
		{
			return Device.Viewport;
		}

		public void SetViewport(in Viewport viewport)
		{
			Flush();
			Device.Viewport = viewport;
		}

		/// <summary>A viewport over the rectangle, in window pixels.</summary>
		public void SetViewport(in Dimension area)
		{
			Flush();
			Device.Viewport = new Viewport((int)area.X, (int)area.Y, Math.Max(1, (int)area.W), Math.Max(1, (int)area.H));
		}

		/// <summary>A viewport over the rectangle, in layout units.</summary>
		public void SetScaledViewport(in Dimension area)
		{
			Dimension pixels = new Dimension(area.X * Metrics.ScaleX, area.Y * Metrics.ScaleY, area.W * Metrics.ScaleX, area.H * Metrics.ScaleY);
			SetViewport(in pixels);
		}

		public void A(in Dimension area)
		{
			SetScaledViewport(in area);
		}

		public void B(in Dimension area)
		{
			SetScaledViewport(in area);
		}

		public void A(in IDimension area)
		{
			Dimension scaled = new Dimension(area.X, area.Y, area.W, area.H);
			SetScaledViewport(in scaled);
		}

		public void RestoreFullViewport()
		{
			Flush();
			PresentationParameters pp = Device.PresentationParameters;
			Device.Viewport = new Viewport(0, 0, pp.BackBufferWidth, pp.BackBufferHeight);
		}

		/// <summary>True while drawing is clipped to a viewport smaller than the back buffer.</summary>
		public bool IsClipEnabled()
		{
			return !IsFullSize();
		}

		/// <summary>True when the viewport covers the whole back buffer.</summary>
		public bool IsFullSize()
		{
			PresentationParameters pp = Device.PresentationParameters;
			Viewport v = Device.Viewport;
			return v.X == 0 && v.Y == 0 && v.Width == pp.BackBufferWidth && v.Height == pp.BackBufferHeight;
		}

		// Triangles

		/// <summary>
		/// A vertex with a normal for lit drawing. The engine's normals point away from the viewer
		/// (the board's is (0, 0, -1)), so the effect is given them reversed.
		/// </summary>
		public struct LitVertex : IVertexType
		{
			public Vector3 Position;
			public Vector3 Normal;
			public Color Color;
			public Vector2 TextureCoordinate;

			public static readonly VertexDeclaration Declaration = new VertexDeclaration(
				new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
				new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
				new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0),
				new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

			public LitVertex(Vector3 position, Vector3 normal, Color color, Vector2 textureCoordinate)
			{
				Position = position;
				Normal = -normal;
				Color = color;
				TextureCoordinate = textureCoordinate;
			}

			public void SetNormal(Vector3 normal)
			{
				Normal = -normal;
			}

			VertexDeclaration IVertexType.VertexDeclaration
			{
				get { return Declaration; }
			}
		}

		/// <summary>
		/// Flushes the batch, sets the device states (screen triangles keep the canvas clip's scissor,
		/// as the sprite batch does) and the effect (world, view, projection,
		/// texture, and lighting for world triangles with normals) for drawing triangles, and
		/// returns the effect.
		/// </summary>
		public BasicEffect BeginTriangles(Texture2D withTexture, bool screen, bool withNormals = false)
		{
			Flush();
			Device.BlendState = blend;
			Device.DepthStencilState = depthTest && !screen ? DepthStencilState.Default : DepthStencilState.None;
			Device.RasterizerState = screen ? Scissored : RasterizerState.CullNone;
			Device.SamplerStates[0] = Sampler;
			Effect.World = screen ? Matrix.Identity : world;
			Effect.View = screen ? Matrix.Identity : aF();
			Effect.Projection = screen ? Matrix.Identity : aE();
			Texture2D useTexture = withTexture ?? texture;
			Effect.Texture = useTexture;
			Effect.TextureEnabled = useTexture != null;
			Effect.VertexColorEnabled = true;
			Effect.DiffuseColor = Vector3.One;
			Effect.LightingEnabled = lighting && withNormals && !screen;
			return Effect;
		}

		/// <summary>
		/// Draws count triangles (a list or a strip) of the vertices through BeginTriangles. Under
		/// point lights each vertex colour is lit here in the world, as BasicEffect has directional
		/// lights only; levels above 1 go to the effect's diffuse colour.
		/// </summary>
		public void DrawTriangles(LitVertex[] data, PrimitiveType type, int count, Texture2D withTexture, bool screen)
		{
			BasicEffect effect = BeginTriangles(withTexture, screen, true);
			if (effect.LightingEnabled && pointLighting)
			{
				effect.LightingEnabled = false;
				Vector3[] levels = new Vector3[data.Length];
				float top = 1f;
				for (int i = 0; i < data.Length; i++)
				{
					levels[i] = PointLightLevel(Effect.AmbientLightColor, pointLights, Vector3.Transform(data[i].Position, world), Vector3.Normalize(Vector3.TransformNormal(data[i].Normal, world)));
					top = Math.Max(top, Math.Max(levels[i].X, Math.Max(levels[i].Y, levels[i].Z)));
				}
				data = (LitVertex[])data.Clone();
				for (int i = 0; i < data.Length; i++)
				{
					data[i].Color = new Color(data[i].Color.ToVector3() * levels[i] / top) { A = data[i].Color.A };
				}
				effect.DiffuseColor = new Vector3(top);
			}
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();
				Device.DrawUserPrimitives(type, data, 0, count);
			}
		}

		/// <summary>A point in layout units (0..640, 0..480, y down) in screen drawing space.</summary>
		public static Vector3 ToScreen(float x, float y)
		{
			return new Vector3(x / Metrics.LayoutWidth * 2f - 1f, 1f - y / Metrics.LayoutHeight * 2f, 0f);
		}
	}
}
