/*
 * Builds and holds layered avatar artwork: one Texture per feature layer, plus coordinate tables
 * that select single cells from each sprite sheet. The constructor creates most layer objects and
 * fills every table; LoadResources then loads the layers from the static content root in a fixed
 * order, and Unload releases them. Each draw method checks that its layer reports ready through G
 * and range-checks the index. It then selects a cell with A, draws into the given area with B and
 * ends by calling A with white. ResourceNames turns avatar text into names by parsing it into
 * AvatarData and writing it back at level 1 or 2.
 */
using System;
using System.Linq;
using Utilities;
using Engine;
using Microsoft.Xna.Framework;
using NLog;
using App.Widgets;
using App.Core;
namespace App.Cameras{public class AvatarTextures{private DisplayProfile profile;private bool loaded;internal Texture HeadLayer;internal Texture ClothesLayer;internal Texture JawsLayer;internal Texture SkinLinesLayer;internal Texture SkinFrecklesLayer;internal Texture HairLayer;internal Texture BeardsLayer;internal Texture MoustachesLayer;internal Texture EyebrowsLayer;internal Texture EyesLayer;internal Texture EarsLayer;internal Texture NosesLayer;internal Texture MouthsLayer;internal Texture GlassesLayer;internal Texture SpeechBalloonsLayer;internal Texture MarkerLayer;internal Texture FramesLayer;internal TexCoords[]ClothesCoords;internal TexCoords[]JawCoords;internal TexCoords[]HeadCoords;internal TexCoords[]HeadFlippedCoords;internal TexCoords[]CrownCoords;internal TexCoords[]CrownFlippedCoords;internal TexCoords[] HairCoords;internal TexCoords[] HairFlippedCoords;internal TexCoords[] BeardCoords;internal TexCoords[] MoustacheCoords;internal TexCoords[] EyebrowCoords;internal TexCoords[] EyebrowFlippedCoords;internal TexCoords LargeCoords;internal TexCoords LargeFlippedCoords;internal TexCoords[] BadgeCoords;internal TexCoords[] EyeCoords;internal TexCoords[] EyeFlippedCoords;internal TexCoords[] MouthCoords;internal TexCoords[] MouthFlippedCoords;internal TexCoords[] EarCoords;internal TexCoords[] EarFlippedCoords;internal TexCoords[] NoseCoords; internal TexCoords[] BalloonCoords; internal TexCoords[] GlassesCoords; internal TexCoords[] GlassesFlippedCoords; internal TexCoords[] FrecklesCoords; internal TexCoords[] FrecklesFlippedCoords; internal TexCoords[] SkinLineCoords; internal TexCoords[] SkinLineFlippedCoords; internal TexCoords[] SkinToneCoords; internal TexCoords[] SkinToneFlippedCoords; internal TexCoords[] FrameStripCoords; internal TexCoords[] FrameStripFlippedCoords; internal TexCoords[] SwatchCoords;
/// <summary>
/// Head and Jaws layers are not created here but in LoadResources; balloon and frame layers stay
/// null when their flags are false, and loading then skips them. Grid examples: clothes is 8x8
/// cells of 0.125, giving 64 mirrored cells; jaws takes 5 of a 2x3 grid by skipping cell (0,1);
/// hair's 77 cells fill exactly 7 of 8 rows of 11, each 0.08984375 wide, so the 11 columns span
/// 0.98828125 of the sheet. Beard cells are inset 0.01 on every side, so a 0.25 cell samples 0.23.
/// </summary>
public AvatarTextures(DisplayProfile displayProfile,bool withSpeechBalloons=true,bool withFrames=true){profile=displayProfile;ClothesLayer=new Texture(profile);SkinLinesLayer=new Texture(profile);SkinFrecklesLayer=new Texture(profile);HairLayer=new Texture(profile);BeardsLayer=new Texture(profile);MoustachesLayer=new Texture(profile);EyebrowsLayer=new Texture(profile);EyesLayer=new Texture(profile);EarsLayer=new Texture(profile);NosesLayer=new Texture(profile);MouthsLayer=new Texture(profile);GlassesLayer=new Texture(profile);if(withSpeechBalloons){SpeechBalloonsLayer=new Texture(profile);}MarkerLayer=new Texture(profile);if(withFrames){FramesLayer=new Texture(profile);}ClothesCoords=BuildGrid(64,8,8,0.125f,0.125f,0,0,true);JawCoords=BuildGrid(5,2,3,0.5f,0.25f,0,0,false,new IVector2d[]{new IVector2d(0,1)});HeadCoords=BuildGrid(4,4,1,0.25f,1,0,0,false);HeadFlippedCoords=BuildGrid(4,4,1,0.25f,1,0,0,true);CrownCoords=BuildGrid(4,4,1,0.25f,1,0,0,false);CrownFlippedCoords=BuildGrid(4,4,1,0.25f,1,0,0,true);HairCoords=BuildGrid(77,11,8,0.08984375f,0.125f,0,0,false);HairFlippedCoords=BuildGrid(77,11,8,0.08984375f,0.125f,0,0,true);BeardCoords=BuildGrid(15,4,4,0.25f,0.25f,0.01f,0.01f,false);MoustacheCoords=BuildGrid(12,3,4,0.3125f,0.25f,0.01f,0.01f,false);EyebrowCoords=BuildGrid(8,2,4,0.5f,0.1875f,0.03515625f,0,false);EyebrowFlippedCoords=BuildGrid(8,2,4,0.5f,0.1875f,0.03515625f,0,true);LargeCoords=FromPixels(80,16,191,95,512,1024);LargeFlippedCoords=Flip(LargeCoords);BadgeCoords=new TexCoords[1];BadgeCoords[0]=FromPixels(16,16,64,64,512,1024);EyeCoords=new TexCoords[5];EyeFlippedCoords=new TexCoords[5];EyeCoords=BuildGrid(5,1,5,0.21679688f,0.07714844f,0,0,false,null,0.15625f,0.09375f);for(var eye=0;eye<5;eye++){EyeFlippedCoords[eye]=Flip(EyeCoords[eye]);}MouthCoords=new TexCoords[5];MouthFlippedCoords=new TexCoords[5];for(var mouth=0;mouth<5;mouth++){MouthCoords[mouth]=FromPixels(208,96,319,175,512,1024);}for(var mouth=0;mouth<5;mouth++){MouthFlippedCoords[mouth]=Flip(MouthCoords[mouth]);}EarCoords=BuildGrid(3,3,1,0.3359375f,0.609375f,0,0,false);EarFlippedCoords=BuildGrid(3,3,1,0.3359375f,0.609375f,0,0,true);NoseCoords=BuildGrid(6,3,2,0.3125f,0.5f,0,0.046875f,false);BalloonCoords=new TexCoords[1];BalloonCoords[0]=FromPixels(9,86,56,105,128,128);FrecklesCoords=new TexCoords[1];FrecklesFlippedCoords=new TexCoords[1];FrecklesCoords[0]=FromPixels(1,0,62,19,128,128);FrecklesFlippedCoords[0]=Flip(FrecklesCoords[0]);SkinLineCoords=new TexCoords[1];SkinLineFlippedCoords=new TexCoords[1];SkinLineCoords[0]=FromPixels(1,21,62,58,128,128);SkinLineFlippedCoords[0]=Flip(SkinLineCoords[0]);SkinToneCoords=new TexCoords[1];SkinToneFlippedCoords=new TexCoords[1];SkinToneCoords[0]=FromPixels(1,60,62,86,128,128);SkinToneFlippedCoords[0]=Flip(SkinToneCoords[0]);GlassesCoords=BuildGrid(16,4,4,0.25f,0.25f,0.0078125f,0,false);GlassesFlippedCoords=BuildGrid(16,4,4,0.25f,0.25f,0.0078125f,0,true);if(withSpeechBalloons){FrameStripCoords=BuildGrid(2,1,2,1,0.5f,0.015625f,0.0078125f,true);FrameStripFlippedCoords=BuildGrid(2,1,2,1,0.5f,0.015625f,0.0078125f,false);}SwatchCoords=new TexCoords[]{new TexCoords(0,0,0.5f,0.5f),new TexCoords(0,0.5f,0.5f,0.69f),new TexCoords(0.02f,0.3f,0.054f,0.4f),new TexCoords(0,0.67f,0.5f,0.68f)};}
/// <summary>
/// Walks the grid row by row, left to right, skipping listed (column,row) cells and stopping once
/// count cells are filled. Flipped cells swap left and right U so the image mirrors. For example,
/// col 1, row 0, width 0.25, height 1, no margin gives (0.25,0,0.5,1), or (0.5,0,0.25,1) when
/// flipped. Margins shrink each cell inward and offsets shift the whole grid. If the grid runs out
/// first, the shortfall is logged and trailing entries keep their default value.
/// </summary>
private TexCoords[] BuildGrid(int count,int columns,int rows,float cellWidth,float cellHeight,float marginX,float marginY,bool flipped,IVector2d[] skip=null,float offsetX=0,float offsetY=0){var result=new TexCoords[count];var filled=0;for(var row=0;row<rows;row++){for(var col=0;col<columns;col++){if(skip==null||!skip.Contains(new IVector2d(col,row))){if(filled<count){if(!flipped){result[filled]=new TexCoords(col*cellWidth+marginX+offsetX,row*cellHeight+marginY+offsetY,(col+1)*cellWidth-marginX+offsetX,(row+1)*cellHeight-marginY+offsetY);}else{result[filled]=new TexCoords((col+1)*cellWidth-marginX+offsetX,row*cellHeight+marginY+offsetY,col*cellWidth+marginX+offsetX,(row+1)*cellHeight-marginY+offsetY);}filled++;if(filled==count){break;}}}}if(filled==count){break;}}if(filled!=count){Log2.LogStep($"Filled {filled} not {count}.");}return result;}
/// <summary>
/// Converts a pixel rectangle into 0-to-1 coordinates by dividing by the sheet size. For example,
/// the large cell (80,16,191,95) on 512x1024 becomes U 0.15625 to about 0.373 and V 0.015625 to
/// about 0.093.
/// </summary>
private TexCoords FromPixels(int left,int top,int right,int bottom,int width=512,int height=512) {return new TexCoords((float)left/(float)width,(float)top/(float)height,(float)right/(float)width,(float)bottom/(float)height);}
/// <summary>
/// Mirrors a cell horizontally by swapping its two U values while keeping V unchanged.
/// </summary>
private TexCoords Flip(TexCoords coords) {return new TexCoords(coords.TU2,coords.TV1,coords.TU1,coords.TV2);}
/// <summary>
/// Clears the loaded flag first, so a failed reload never leaves it true. Returns false before
/// touching any texture if the FileStore check on the content root fails.
/// </summary>
public bool LoadResources(){Log2.PerformanceTimer timer=new Log2.PerformanceTimer();loaded=false;if(!FileStore.I(contentRoot,true)){return false;}
// Every file is contentRoot plus sheet name plus contentExtension. On any failure, Unload releases
// the layers that did load, so no partial set remains.
var clothesPath=contentRoot+"/Clothes"+contentExtension;if(!ClothesLayer.A(clothesPath,true,Texture.RenderPass.BMS)){Unload();return false;}timer.Report("Clothes");
var skinLinesPath=contentRoot+"/SkinLines"+contentExtension;if(!SkinLinesLayer.A(skinLinesPath,true,Texture.RenderPass.BMS)){Unload();return false;}timer.Report("Skin Lines");
var frecklesPath=contentRoot+"/SkinFreckles"+contentExtension;if(!SkinFrecklesLayer.A(frecklesPath,true,Texture.RenderPass.BMS)){Unload();return false;}timer.Report("Skin Freckles");
var hairPath=contentRoot+"/Hairs"+contentExtension;if(!HairLayer.A(hairPath,true,Texture.RenderPass.BMS)){Unload();return false;}timer.Report("Hair");
// Head and Jaws are created anew on each load because Unload sets them to null. The marker is
// generated as a 32x32 white texture, not read from a file, and its result is not checked.
// Balloons and frames load only if the constructor created them. The loaded flag becomes true only
// after every required layer succeeds.
var beardsPath=contentRoot+"/Beards"+contentExtension;if(!BeardsLayer.A(beardsPath,true,Texture.RenderPass.BMS)){Unload();return false;}var moustachesPath=contentRoot+"/Moustaches"+contentExtension;if(!MoustachesLayer.A(moustachesPath,true,Texture.RenderPass.BMS)){Unload();return false;}var eyebrowsPath=contentRoot+"/Eyebrows"+contentExtension;if(!EyebrowsLayer.A(eyebrowsPath,true,Texture.RenderPass.BMS)){Unload();return false;}var eyesPath=contentRoot+"/Eyes"+contentExtension;if(!EyesLayer.A(eyesPath,true,Texture.RenderPass.BMS)){Unload();return false;}var earsPath=contentRoot+"/Ears"+contentExtension;if(!EarsLayer.A(earsPath,true,Texture.RenderPass.BMS)){Unload();return false;}var nosesPath=contentRoot+"/Noses"+contentExtension;if(!NosesLayer.A(nosesPath,true,Texture.RenderPass.BMS)){Unload();return false;}var mouthsPath=contentRoot+"/Mouths"+contentExtension;if(!MouthsLayer.A(mouthsPath,true,Texture.RenderPass.BMS)){Unload();return false;}var glassesPath=contentRoot+"/Glasses"+contentExtension;if(!GlassesLayer.A(glassesPath,true,Texture.RenderPass.BMS)){Unload();return false;}HeadLayer=new Texture(profile);var headPath=contentRoot+"/Head"+contentExtension;if(!HeadLayer.A(headPath,true,Texture.RenderPass.BMS)){Unload();return false;}JawsLayer=new Texture(profile);var jawsPath=contentRoot+"/Jaws"+contentExtension;if(!JawsLayer.A(jawsPath,true,Texture.RenderPass.BMS)){Unload();return false;}string balloonsPath=null;if(SpeechBalloonsLayer!=null){balloonsPath=contentRoot+"/SpeechBalloons"+contentExtension;if(!SpeechBalloonsLayer.A(balloonsPath,true,Texture.RenderPass.BMS)){Unload();return false;}}if(MarkerLayer!=null){int markerWidth=32;int markerHeight=32;MarkerLayer.A(ref markerWidth,ref markerHeight,true,ColourConverter2.A(Colour.White));}string framesPath=null;if(FramesLayer!=null){framesPath=contentRoot+"/Frames"+contentExtension;if(!FramesLayer.A(framesPath,true,Texture.RenderPass.BMS)){Unload();return false;}}loaded=true;timer.ReportEnd(null);return true;}
/// <summary>
/// Head and Jaws are released and set to null, so the next LoadResources rebuilds them. The other
/// layer objects are kept and reloaded in place.
/// </summary>
public void Unload() {ClothesLayer?.E();SkinLinesLayer?.E();SkinFrecklesLayer?.E();HairLayer?.E();BeardsLayer?.E();MoustachesLayer?.E();EyebrowsLayer?.E();EyesLayer?.E();EarsLayer?.E();NosesLayer?.E();MouthsLayer?.E();GlassesLayer?.E();JawsLayer?.E();JawsLayer=null;HeadLayer?.E();HeadLayer=null;SpeechBalloonsLayer?.E();MarkerLayer.E();FramesLayer?.E();
loaded=false;}
/// <summary>
/// Loads lazily: the full LoadResources sequence runs only while nothing is loaded.
/// </summary>
public bool EnsureLoaded(){if(loaded){return true;}return LoadResources();}
public bool IsLoaded() {return loaded;}
/// <summary>
/// Index is 1-based, so 0 or less draws nothing; index 1 uses HairCoords[0], and valid values run
/// from 1 to 77.
/// </summary>
public void DrawHair(int index,Dimension area){if(HairLayer?.G()!=true){return;}if(index<=0||index>HairCoords.Length){return;}HairLayer.A(HairCoords[index-1],false);HairLayer.B(area);HairLayer.A(Colour.White);}
/// <summary>
/// 1-based like hair: valid beard indices are 1 to 15, mapping to entries 0 to 14.
/// </summary>
public void DrawBeard(int index,Dimension area){if(BeardsLayer?.G()!=true){return;}if(index<=0||index>BeardCoords.Length){return;}BeardsLayer.A(BeardCoords[index-1],false);BeardsLayer.B(area);BeardsLayer.A(Colour.White);}
/// <summary>
/// 1-based: moustache indices 1 to 12 map to entries 0 to 11.
/// </summary>
public void DrawMoustache(int index,Dimension area){if(MoustachesLayer?.G()!=true){return;}if(index<=0||index>MoustacheCoords.Length){return;}MoustachesLayer.A(MoustacheCoords[index-1],false);MoustachesLayer.B(area);MoustachesLayer.A(Colour.White);}
/// <summary>
/// Unlike hair, the jaw index is 0-based, with valid values 0 to 4.
/// </summary>
public void DrawJaw(int index,Dimension area){if(JawsLayer?.G()!=true){return;}if(index<0||index>=JawCoords.Length){return;}JawsLayer.A(JawCoords[index],false);JawsLayer.B(area);JawsLayer.A(Colour.White);}
/// <summary>
/// 0-based: eye indices 0 to 4.
/// </summary>
public void DrawEyes(int index,Dimension area){if(EyesLayer?.G()!=true){return;}if(index<0||index>=EyeCoords.Length){return;}EyesLayer.A(EyeCoords[index],false);EyesLayer.B(area);EyesLayer.A(Colour.White);}
/// <summary>
/// 0-based: eyebrow indices 0 to 7, always using the unflipped table.
/// </summary>
public void DrawEyebrows(int index,Dimension area){if(EyebrowsLayer?.G()!=true){return;}if(index<0||index>=EyebrowCoords.Length){return;}EyebrowsLayer.A(EyebrowCoords[index],false);EyebrowsLayer.B(area);EyebrowsLayer.A(Colour.White);}
/// <summary>
/// 0-based: ear indices 0 to 2, always using the unflipped table.
/// </summary>
public void DrawEars(int index,Dimension area){if(EarsLayer?.G()!=true){return;}if(index<0||index>=EarCoords.Length){return;}EarsLayer.A(EarCoords[index],false);EarsLayer.B(area);EarsLayer.A(Colour.White);}
/// <summary>
/// 0-based: nose indices 0 to 5.
/// </summary>
public void DrawNose(int index,Dimension area){if(NosesLayer?.G()!=true){return;}if(index<0||index>=NoseCoords.Length){return;}NosesLayer.A(NoseCoords[index],false);NosesLayer.B(area);NosesLayer.A(Colour.White);}
/// <summary>
/// 1-based, 1 to 16. One cell draws both halves of the glasses: unflipped into the left half of the
/// area, then mirrored into the right half starting at CenterX, so the pair is symmetric.
/// </summary>
public void DrawGlasses(int index,Dimension area){if(GlassesLayer?.G()!=true){return;}if(index<1||index>GlassesCoords.Length){return;}GlassesLayer.A(GlassesCoords[index-1],false);GlassesLayer.B(new Dimension(area.X,area.Y,area.HalfWidth,area.H));GlassesLayer.A(Colour.White);GlassesLayer.A(GlassesFlippedCoords[index-1],false);GlassesLayer.B(new Dimension(area.CenterX,area.Y,area.HalfWidth,area.H));GlassesLayer.A(Colour.White);}
/// <summary>
/// The index reads ClothesCoords directly, with 0 rejected, so valid values are 1 to 63. When
/// extendedOnly is set, only 32 to 63 draw. The stored cells are already mirrored, so the left half
/// swaps U back to the unmirrored image and the right half uses the stored cell as is.
/// </summary>
public void DrawClothes(int index,bool unused,bool extendedOnly,Dimension area){if(ClothesLayer?.G()!=true){return;}if(index<1||index>=ClothesCoords.Length){return;}if(extendedOnly&&index<32){return;}ClothesLayer.A(new TexCoords(ClothesCoords[index].TU2,ClothesCoords[index].TV1,ClothesCoords[index].TU1,ClothesCoords[index].TV2),false);ClothesLayer.B(new Dimension(area.X,area.Y,area.HalfWidth,area.H));ClothesLayer.A(Colour.White);ClothesLayer.A(ClothesCoords[index],false);ClothesLayer.B(new Dimension(area.CenterX,area.Y,area.HalfWidth,area.H));ClothesLayer.A(Colour.White);}
/// <summary>
/// Static, so it changes where every instance loads from on its next LoadResources. When
/// useSourceGraphics is set, the arguments are ignored in favour of a fixed folder of PNG files.
/// </summary>
public static void SetContentRoot(string root,string extension,bool useSourceGraphics){if(useSourceGraphics){contentRoot="/Projects/Multi_Engine/Avatars/Graphics";contentExtension=".png";return;}contentRoot=root;contentExtension=extension;}
/// <summary>
/// Defaults used until SetContentRoot is called. GetPrimaryName parses the text into a new
/// AvatarData and writes it back at level 1.
/// </summary>
private static string contentRoot="Content/Common/Avatars";private static string contentExtension=".xnb";} public class ResourceNames {public static string GetPrimaryName(string avatarText){var data=new AvatarData();data.ParseAvatarText(avatarText);return data.ToAvatarText(1);}
/// <summary>
/// The preferred text is parsed in place of avatarText whenever StringUtil.a accepts it; either way
/// the result is written at level 1.
/// </summary>
public static string GetPrimaryNameOrFallback(string avatarText,string preferredText){var data=new AvatarData();if(StringUtil.a(preferredText)){data.ParseAvatarText(preferredText);}else{data.ParseAvatarText(avatarText);}return data.ToAvatarText(1);}
/// <summary>
/// Same parse as the primary form, but written back at level 2.
/// </summary>
public static string GetSecondaryName(string avatarText){var data=new AvatarData();data.ParseAvatarText(avatarText);return data.ToAvatarText(2);}
/// <summary>
/// Chooses the source text exactly as the primary fallback does, then writes it at level 2.
/// </summary>
public static string GetSecondaryNameOrFallback(string avatarText,string preferredText){var data=new AvatarData();if(StringUtil.a(preferredText)){data.ParseAvatarText(preferredText);}else{data.ParseAvatarText(avatarText);}return data.ToAvatarText(2);}}}
