using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Utilities;

namespace App.Cameras
{
  public class TrophySpreadSystem
  {
    private readonly DisplayProfile game;
    private ParticleSystem particlesModel;
    private ParticleSystem.EmitterParms cabinetParticles;
    private Vector3 cabinetLocation;
    private float spreadTime;
    private int density;

    #region external

    public TrophySpreadSystem(DisplayProfile game)
    {
      this.game = game;
      cabinetParticles = new ParticleSystem.EmitterParms();
      cabinetLocation = new Vector3(0.7729648f, 0.7729648f, 0.7729648f);
      spreadTime = 0f;
      density = 0;
    }

    public bool IsRunning()
    {
      return particlesModel?.IsCreated() ?? false;
    }

    public ParticleSystem GetSystem()
    {
      if(particlesModel == null)
      {
        Log2.LogNoteR(null);
      }

      return particlesModel;
    }

    public ParticleSystem.EmitterParms GetConfig()
    {
      if(cabinetParticles == null)
      {
        Log2.LogNoteR(null);
      }

      return cabinetParticles;
    }

    public void Release()
    {
      particlesModel = null;
      cabinetParticles = null;
    }

    public bool Configure(int density, float opacity, Texture particleTexture, string shapeFile)
    {
      if(cabinetParticles == null)
      {
        Log2.LogNoteR(null);
        return false;
      }

      this.density = density;
      if(particleTexture?.Loaded() == true)
      {
        cabinetParticles.Texture = particleTexture;
      }
      else
      {
        cabinetParticles.Texture = null;
      }

      cabinetParticles.EmitMode = 2;
      if(density > 0)
      {
        cabinetParticles.BurstEmitCount = 0;
        cabinetParticles.EmitCount = 29 * density / 100;
        if(cabinetParticles.EmitCount < 1)
        {
          cabinetParticles.EmitCount = 1;
        }
      }
      else
      {
        cabinetParticles.BurstEmitCount = 0;
        cabinetParticles.EmitCount = 29;
      }

      if(opacity > 0)
      {
        cabinetParticles.LifetimeMin = 1.810215f * opacity;
        cabinetParticles.LifetimeMax = 2.797022f * opacity;
      }
      else
      {
        cabinetParticles.LifetimeMin = 1.810215f;
        cabinetParticles.LifetimeMax = 2.797022f;
      }

      cabinetParticles.UseCurrentColour = false;
      cabinetParticles.StartAlive = true;
      cabinetParticles.BlendState = 1;
      cabinetParticles.DepthTest = false;
      cabinetParticles.SkipStateSave = true;
      cabinetParticles.EmitRate = 21u;
      cabinetParticles.MinEmitInterval = 0.074728f;
      cabinetParticles.FadeStart = 0.345129f;
      cabinetParticles.FadeEnd = 0.0f;
      cabinetParticles.SizeStart = 0.0f;
      cabinetParticles.SizeEnd = 0.02690859f;
      cabinetParticles.SpreadMode = 8;
      cabinetParticles.SpreadFactor = 2.324835f;
      cabinetParticles.SpreadMin = -0.5f;
      cabinetParticles.SpreadMax = 0.5f;
      cabinetParticles.LaunchAngle = 0.0f;
      cabinetParticles.Speed = 0.296568f;
      cabinetParticles.AttractToTarget = true;
      cabinetParticles.AttractMin = 0.0f;
      cabinetParticles.AttractMax = 0.0f;
      cabinetParticles.AttractAxes = new BVector3d(true, true, false);
      cabinetParticles.StartColourMin = new ColourRGB(0.02760756f, 0.3052597f, 0.9060087f);
      cabinetParticles.EndColourMin = new ColourRGB(1f, 1f, 1f);
      cabinetParticles.StartColourMax = new ColourRGB(1f, 0.8278302f, 0f);
      cabinetParticles.EndColourMax = new ColourRGB(1f, 1f, 1f);
      cabinetParticles.RandomStartColour = true;
      cabinetParticles.RandomEndColour = false;
      cabinetParticles.Origin = new Vector3(0.0f, 0.01184361f, 0.0f);

      cabinetParticles.AccelerationRange = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };
      cabinetParticles.VelocityScaleRange = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };
      cabinetParticles.DriftRange = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };
      cabinetParticles.TurnRange = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };
      cabinetParticles.SwirlRange = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };

      cabinetParticles.OscillationModes = new sbyte[3];
      cabinetParticles.OscillationSpeed = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };
      cabinetParticles.OscillationScale = new MathUtil.Range3() { X = new MathUtil.Range(0f, 0f), Y = new MathUtil.Range(0f, 0f), Z = new MathUtil.Range(0f, 0f) };

      if(StringUtil.HasText(shapeFile))
      {
        ParticleSystem.LoadShape(cabinetParticles, shapeFile);
      }

      return true;
    }

    public bool Start(bool createTexture, bool uniqueCamera)
    {
      if(cabinetParticles == null)
      {
        Log2.LogNoteR(null);
        return false;
      }

      if(particlesModel != null && uniqueCamera == false)
      {
        Log2.LogStep("System already created");
        return false;
      }

      if(particlesModel != null)
      {
        particlesModel.ReleaseQuadList();
        particlesModel = null;
      }

      particlesModel = new ParticleSystem(game);
      if(density > 0)
      {
        int particles = 501 * density / 100;
        if(particles < 1)
        {
          particles = 1;
        }

        if(!particlesModel.Create(particles, cabinetParticles, true))
        {
          return false;
        }
      }
      else
      {
        if(!particlesModel.Create(501, cabinetParticles, true))
        {
          return false;
        }
      }

      if(createTexture)
      {
        particlesModel.Update(0.1f, 1);
        spreadTime = 0.1f;
      }

      return true;
    }

    public void Restart()
    {
      Start(true, true);
    }

    public void c() => Update();

    public void Update()
    {
      if(particlesModel?.IsCreated() != true)
      {
        Log2.LogNoteR(null);
        return;
      }

      spreadTime += game.DeltaSeconds;
      if(particlesModel.Update(spreadTime, 0) == 0)
      {
        Restart();
        return;
      }
    }

    public void Draw(bool configureCamera, bool updateFrame, bool update, sbyte cameraType, Vector3? position = null, float? scale = null)
    {
      if(game.Instance?.Loaded() != true)
      {
        return;
      }

      if(particlesModel?.IsCreated() != true)
      {
        Log2.LogNoteR(null);
        return;
      }

      bool currenUpdateFrame = false;
      if(updateFrame)
      {
        currenUpdateFrame = game.Instance.UpdateFrame(true);
      }

      if(configureCamera)
      {
        game.Instance.ClearScreenInstructions();
        if(cameraType == 2)
        {
          // Follow player.
          game.Instance.CustomTransform(cabinetLocation.X * game.User.Level, cabinetLocation.Y, cabinetLocation.Z);
        }
        else if(cameraType == 1)
        {
          Vector3? target = cabinetLocation;
          game.Instance.SetScreenInstruction(null, null, target);
        }
        else
        {
          game.Instance.SetScreenInstruction(null, null);
        }
      }

      particlesModel.Draw(scale);

      if(configureCamera)
      {
        game.Instance.PopScreenInstruction();
      }

      if(updateFrame && currenUpdateFrame)
      {
        game.Instance.FinishFrame();
      }
    }

    public void SetActive(bool active)
    {
      if(particlesModel == null)
      {
        Log2.LogNoteR(null);
        return;
      }

      particlesModel.Release(active);
    }

    #endregion external
  }
}
