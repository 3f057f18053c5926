/*
 * Holds lighting presets and a serializable set of light options. ApplyColourSet turns a preset
 * into a colour value, and Options keeps its chosen preset, its colour and its ambient and
 * point-light numbers, seeding them from defaults on construction and again whenever ValidateLight
 * finds them unusable.
 */
using Engine;
using ProtoBuf;
using System.Reflection;
using Utilities;

namespace App.Menus
{
	public static class LightingSettings
	{
		/// <summary>
		/// Writes the preset colour into colourRGB; Custom leaves the caller's value untouched, and
		/// any other value only logs.
		/// </summary>
		public static void ApplyColourSet(LightingSettings.ColourSet cs, ref ColourRGB colourRGB)
		{
			switch (cs)
			{
				case LightingSettings.ColourSet.White:
					colourRGB = Colour.White;
					break;
				case LightingSettings.ColourSet.Yellow:
					colourRGB = new ColourRGB(1f, 0.996f, 0.91f).A(0.95f);
					break;
				case LightingSettings.ColourSet.Blue:
					colourRGB = new ColourRGB(0.85f, 0.89f, 1f);
					break;
				case LightingSettings.ColourSet.Red:
					colourRGB = new ColourRGB(1f, 0.92f, 0.9f);
					break;
				case LightingSettings.ColourSet.Custom:
					break;
				default:
					Log2.LogStep("Unexpected setting " + cs.ToString());
					break;
			}
		}

		[ObfuscationAttribute]
		public enum ColourSet : sbyte
		{
			White,
			Yellow,
			Blue,
			Red,
			Custom,
		}

		[ObfuscationAttribute]
		public enum System : sbyte
		{
			Directional,
			Point,
		}

		[ProtoBuf.ProtoContractAttribute]
		[ObfuscationAttribute(ApplyToMembers = false)]
		public class Options
		{
			/// <summary>
			/// Each construction applies the defaults, so under protobuf-net's default
			/// construction, fields missing from stored data keep these values.
			/// </summary>
			public Options()
			{
				this.ResetDefaults();
			}

			public void ResetDefaults()
			{
				this.System = LightingSettings.System.Point;
				this.ColourSet = LightingSettings.ColourSet.Yellow;
				this.DirectionalAmbientLevel = 0.2f;
				this.PointAmbientLevel = 0.6f;
				this.PointIntensity = 1.20f;
				this.PointYPos = 0f;
				this.PointHeight = 30f;


				// Runs after ColourSet is assigned, so MainColour takes the Yellow preset.
				LightingSettings.ApplyColourSet(this.ColourSet, ref this.MainColour);

			}

			/// <summary>
			/// Resets every option, not only the colour, when MainColour.a(Colour.Black) is true or
			/// PointIntensity is below 0.1; otherwise nothing changes.
			/// </summary>
			public void ValidateLight()
			{
				ref ColourRGB colourRGB = ref this.MainColour;
				if (colourRGB.a(Colour.Black) || this.PointIntensity < 0.1f)
				{
					Log2.LogStep("Light options are not ok.");
					this.ResetDefaults();
					return;
				}
			}

			public override string ToString()
			{
				return "Sys: " + this.System.ToString() + ", Col: " + this.ColourSet.ToString() + ", DA: " + this.DirectionalAmbientLevel.ToString() + ", PA: " + PointAmbientLevel.ToString() + ", PI: " + this.PointIntensity.ToString() + ", PY: " + this.PointYPos.ToString() + ", PH: " + this.PointHeight.ToString();
			}

			/// <summary>
			/// The ProtoMember numbers are the stored keys: renaming a field keeps saved data
			/// readable, but changing a number does not.
			/// </summary>
			[ProtoBuf.ProtoMemberAttribute(1)]
			[ObfuscationAttribute]
			public LightingSettings.System System;

			[ProtoBuf.ProtoMemberAttribute(2)]
			[ObfuscationAttribute]
			public LightingSettings.ColourSet ColourSet;


			[ProtoBuf.ProtoMemberAttribute(3)]
			[ObfuscationAttribute]
			public ColourRGB MainColour;

			[ProtoBuf.ProtoMemberAttribute(4)]
			[ObfuscationAttribute]
			public float DirectionalAmbientLevel;

			[ProtoBuf.ProtoMemberAttribute(6)]
			[ObfuscationAttribute]
			public float PointAmbientLevel;

			[ProtoBuf.ProtoMemberAttribute(7)]
			[ObfuscationAttribute]
			public float PointIntensity;

			[ProtoBuf.ProtoMemberAttribute(8)]
			[ObfuscationAttribute]
			public float PointYPos;

			[ProtoBuf.ProtoMemberAttribute(9)]
			[ObfuscationAttribute]
			public float PointHeight;
		}
	}
}
