using System;
using System.Collections.Generic;
using Utilities;

namespace App.Widgets {
public partial class Button {


///<summary>Get the scroll thumb bounds.
///<para>start: (float) Left edge of the thumb.</para>
///<para>end: (float) Right edge of the thumb.</para>
///<para>return: (bool) True if the bounds could be worked out.</para>
///</summary>
private bool TryGetScrollBounds(out float start, out float end) {
	LayoutOptions options=Range;
	start=0.0f;
	end=0.0f;
	float[] positions=new float[2];
	float span;
	float left=Bounds.X;
	float right=left+Bounds.W;
	WindowManager.DialogListItem metrics=Bo();
	if(metrics==null) return false;
	float border=metrics.Bsg*@as();
	float thumb=metrics.BsY*@as();
	// Thumb positions are scaled by the range width; a zero width would divide by zero, so the
	// thumb is pinned at the left edge instead.
	span=options.Indent-options.Spacing;
	if(span==0.0f) {
		start=left+border;
		end=left+border+thumb;
		return true;
	}//if
	for(int index=0;index<2;++index) {
		if(index==0) positions[index]=options.Leading-options.Spacing;
		else positions[index]=options.Trailing-options.Spacing;
		// Usable track length is the control width minus both borders and one thumb width, so a
		// value at the range end puts the thumb's left edge flush with the right border.
		positions[index]*=right-left-border*2.0f-thumb;
		positions[index]/=span;
		positions[index]+=left+border;
	}//for
	// Only the trailing edge gets the thumb width added; the leading value marks the thumb's left
	// side, the trailing value its right side.
	positions[1]+=thumb;
	start=positions[0];
	end=positions[1];
	return true;}//TryGetScrollBounds


///<summary>Get the range value at a horizontal position.
///<para>position: (float) The horizontal position.</para>
///<para>zone: (sbyte) Which part of the control was hit.</para>
///<para>return: (float) The value.</para>
///</summary>
private float ValueFromPosition(float position, out sbyte zone) {
	LayoutOptions options=Range;
	zone=0;
	WindowManager.DialogListItem metrics=Bo();
	if(metrics==null) return 0.0f;
	float value,length,start,end;
	if(!TryGetScrollBounds(out start,out end)) return 0.0f;
	float left=Bounds.X;
	float right=left+Bounds.W;
	// Zones run from -3 to 3: outside left or right (±3), on the track before or after the thumb
	// (±2), on the thumb's end caps (±1), or on the thumb body (0). Order matters, since each test
	// assumes the earlier ones failed.
	if(position<left) zone=-3;
	else if(position>=right) zone=3;
	else if(position<start) zone=-2;
	else if(position>=end) zone=2;
	else if(position<start+metrics.Bsx) zone=-1;
	else if(position>=end-metrics.Bsx) zone=1;
	else zone=0;
	float border=metrics.Bsg*@as();
	float arrow=metrics.Bsx*@as();
	// With an alignment set, the hit position is shifted by one arrow width toward the aligned
	// side before being mapped to a value.
	if(Alignment2!=0) {
		if(options.Alignment==-1) position+=arrow;
		else if(options.Alignment==1) position-=arrow;
	}//if
	// Maps the track to the range. Example: left 0, border 2, arrow 10, width 124 gives a track
	// length of 100; with Spacing 0 and Indent 50, position 62 gives (62-12)*50/100 = 25.
	value=position-(left+border+arrow);
	value*=options.Indent-options.Spacing;
	length=right-left-border*2.0f-arrow*2.0f;
	if(length==0.0f) return 0.0f;
	value/=length;
	value+=options.Spacing;
	// Clamping applies only inside the control; a position left of it or right of it can give a
	// value below Spacing or above Indent.
	if(position>=left && value<options.Spacing) value=options.Spacing;
	if(position<right && value>options.Indent) value=options.Indent;
	return value;}//ValueFromPosition


/// <summary>
/// Drops all state tables and names without releasing any loaded textures, so ReleaseTextures and
/// ReleaseOverlayTextures must run first if textures are loaded.
/// </summary>
private void ResetTextures() {
	HasNormalTextures=false;
	UsesDefaultTexture=false;
	HasOverlayTextures=false;
	NormalTextures=new WindowManager.TextureStates();
	OverlayTextures=new WindowManager.TextureStates();
	TextureName=null;
	DrawLayer=-1;
	OverlayName=null;
	OverlayIndex=-1;
	return;}


///<summary>Set the basic normal background.</summary>
internal void ApplyDefaultTexture() {
	// Release comes before the flags are cleared, while the old state table still says which
	// entries own a texture.
	ReleaseTextures();
	HasNormalTextures=false;
	TextureName="MWIN_TEXBUT_DEFAULT";
	UsesDefaultTexture=true;
	// With no host or texture store the name is set but DrawLayer keeps its old value.
	if(Host==null || Host.Textures==null) return;
	DrawLayer=Host.Textures.a(ToStandardTexture(Kind));
	return;}



public static Renderer.StandardTexture ToStandardTexture(ButtonKind kind) {
switch(kind) {
case ButtonKind.Word:return Renderer.StandardTexture.PushButton;
case ButtonKind.Space:return Renderer.StandardTexture.ButtonBack2;
case ButtonKind.Comma:return Renderer.StandardTexture.TextEdit;
case ButtonKind.Slash:return Renderer.StandardTexture.Panel;
case ButtonKind.Colon:return Renderer.StandardTexture.ScrollBack;
case ButtonKind.Period:return Renderer.StandardTexture.VScrollBack;
case ButtonKind.Dash:return Renderer.StandardTexture.Choice;
case ButtonKind.Quote:return Renderer.StandardTexture.Black;
case ButtonKind.Star:return Renderer.StandardTexture.Choice;
case ButtonKind.Open:return Renderer.StandardTexture.ScrollBack;
case ButtonKind.Plus:return Renderer.StandardTexture.PushButton;
case ButtonKind.Bracket:return Renderer.StandardTexture.ButtonBack2;
case ButtonKind.Tab:return Renderer.StandardTexture.ButtonBack2;
case ButtonKind.Newline:return Renderer.StandardTexture.ScrollBack;
case ButtonKind.Mark:return Renderer.StandardTexture.ButtonBack;
case ButtonKind.Symbol:return Renderer.StandardTexture.ButtonBack2;
}//switch
// Any kind not listed above falls back to ButtonBack.
return Renderer.StandardTexture.ButtonBack;
}//ToStandardTexture


///<summary>Set the standard None background.</summary>
internal void ClearTexture() {
	ReleaseTextures();
	HasNormalTextures=false;
	UsesDefaultTexture=false;
	TextureName="MWIN_TEXBUT_NONE";
	DrawLayer=-1;
	return;}


///<summary>Set the basic normal overlay.</summary>
internal void ClearOverlay() {
	ReleaseOverlayTextures();
	HasOverlayTextures=false;
	OverlayName=null;
	OverlayIndex=-1;
	return;}


///<summary>True if a normal background is set.</summary>
internal bool HasTexture() {
	if(DrawLayer>=0) return true;
	return false;
}//HasTexture


///<summary>True if a normal overlay is set.</summary>
internal bool HasOverlay() {
	if(OverlayIndex>=0) return true;
	return false;
}//HasOverlay


///<summary>Get the normal background name.</summary>
internal string GetTextureName() {
	return TextureName;
}//GetTextureName


///<summary>Get the normal overlay name.</summary>
internal string GetOverlayName() {
	return OverlayName;
}//GetOverlayName


///<summary>Set the normal background name.</summary>
internal bool SetTextureName(string name) {
	// A null or empty name clears the background and reports failure, unlike SetOverlayName, which
	// treats an empty name as a successful clear.
	if(string.IsNullOrEmpty(name)) {
		ClearTexture();
		return false;
	}
	if(name.Equals("MWIN_TEXBUT_DEFAULT")) {
		ApplyDefaultTexture();
	}else if(name.Equals("MWIN_TEXBUT_NONE")) {
		ClearTexture();
	}else {
		TextureName=name;
		if(Host==null || Host.Textures==null) return false;
		DrawLayer=Host.Textures.a(name);
		// A non-empty name that the store cannot resolve fails, but TextureName has already been
		// set to it.
		if(StringUtil.a(name) && DrawLayer<0) return false;
	}
	return true;
}//SetTextureName


///<summary>Set the normal overlay name.</summary>
internal bool SetOverlayName(string name) {
	if(StringUtil.A(name)) {
		ClearOverlay();
	}else {
		OverlayName=name;
		if(Host==null || Host.Textures==null) return false;
		OverlayIndex=Host.Textures.a(name);
		if(StringUtil.a(name) && OverlayIndex<0) return false;
	}
	return true;
}//SetOverlayName


public bool SetStandardTexture(Renderer.StandardTexture texture) {
if(Host==null || Host.Textures==null) {
	Log2.LogNoteR(null);
	return false;
}
// Standard textures go through the name path, and the custom state flags are cleared only on
// success.
if(!SetTextureName(Host.Textures.B(texture))) return false;
HasNormalTextures=false;
UsesDefaultTexture=false;
return true;}//SetStandardTexture


public bool A(Renderer.StdOverlay overlay) => SetStandardOverlay(overlay);

public bool SetStandardOverlay(Renderer.StdOverlay overlay) {
if(Host==null || Host.Textures==null) {
	Log2.LogNoteR(null);
	return false;
}
if(!SetOverlayName(Host.Textures.B(overlay))) return false;
return true;}//SetStandardOverlay


internal bool SetTextureState(Renderer.State state, string name, bool flag, Texture.RenderPass pass, byte mode, float u0, float v0, float u1, float v1, float red, float green, float blue, float alpha) {
HasNormalTextures=false;
UsesDefaultTexture=false;
// Any named background is cleared first, so a custom state table and a named background are never
// active together.
DrawLayer=-1;
TextureName="MWIN_TEXBUT_NONE";
ReleaseTextures();
// An empty name leaves the control with no background and still returns true.
if(string.IsNullOrEmpty(name)) return true;
// All maps to slot Normal; only that one slot is filled, not the other states.
if(state==Renderer.State.All) state=Renderer.State.Normal;
WindowManager.TextureState entry=NormalTextures.Bte[(int)(state)];
entry.BTZ=name;
entry.BTx=flag;
entry.BTY=pass;
entry.BTy=mode;
entry.BTz=u0;
entry.BtA=v0;
entry.Bta=u1;
entry.BtB=v1;
entry.BtC=red;
entry.Btc=green;
entry.BtD=blue;
entry.Btd=alpha;
HasNormalTextures=true;
// Loading failure rolls back both the textures loaded so far and the flag, leaving no background
// set.
if(!LoadTextures()) {
	ReleaseTextures();
	HasNormalTextures=false;
	return false;
}
return true;}//SetTextureState


internal bool SetOverlayState(Renderer.State state, string name, bool flag, Texture.RenderPass pass, byte mode, float u0, float v0, float u1, float v1, float red, float green, float blue, float alpha) {
HasOverlayTextures=false;
OverlayIndex=-1;
OverlayName=null;
ReleaseOverlayTextures();
if(string.IsNullOrEmpty(name)) return true;
if(state==Renderer.State.All) state=Renderer.State.Normal;
WindowManager.TextureState entry=OverlayTextures.Bte[(int)(state)];
entry.BTZ=name;
entry.BTx=flag;
entry.BTY=pass;
entry.BTy=mode;
entry.BTz=u0;
entry.BtA=v0;
entry.Bta=u1;
entry.BtB=v1;
entry.BtC=red;
entry.Btc=green;
entry.BtD=blue;
entry.Btd=alpha;
HasOverlayTextures=true;
if(!LoadOverlayTextures()) {
	ReleaseOverlayTextures();
	HasOverlayTextures=false;
	return false;
}
return true;}//SetOverlayState


internal bool SetTexture(string name, bool flag, Texture.RenderPass pass, byte mode, float u0, float v0, float u1, float v1) {
return SetTextureState(Renderer.State.All,name,flag,pass,mode,u0,v0,u1,v1,1.0f,1.0f,1.0f,1.0f);}//SetTexture


internal bool SetOverlay(string name, bool flag, Texture.RenderPass pass, byte mode, float u0, float v0, float u1, float v1) {
return SetOverlayState(Renderer.State.All,name,flag,pass,mode,u0,v0,u1,v1,1.0f,1.0f,1.0f,1.0f);}//SetOverlay


internal bool SetTexture(string name, bool flag, Texture.RenderPass pass, byte mode) {
return SetTexture(name,flag,pass,mode,0.0f,0.0f,1.0f,1.0f);}//SetTexture


internal bool SetOverlay(string name, bool flag, Texture.RenderPass pass, byte mode) {
return SetOverlay(name,flag,pass,mode,0.0f,0.0f,1.0f,1.0f);}//SetOverlay


internal bool SetDefaultTexture(string name) {
return SetTexture(name,false,Texture.RenderPass.BMR,(byte)0,0.0f,0.0f,1.0f,1.0f);}//SetDefaultTexture


internal bool SetDefaultOverlay(string name) {
return SetOverlay(name,false,Texture.RenderPass.BMR,(byte)0,0.0f,0.0f,1.0f,1.0f);}//SetDefaultOverlay


/// <summary>
/// Uses a texture object supplied by the caller; the name is set to null so ReleaseTextures, which
/// only frees named entries, never disposes it.
/// </summary>
internal bool SetTextureObject(Renderer.State state, Texture texture, byte mode, float u0, float v0, float u1, float v1, float red, float green, float blue, float alpha) {
HasNormalTextures=false;
UsesDefaultTexture=false;
DrawLayer=-1;
TextureName="MWIN_TEXBUT_NONE";
ReleaseTextures();
if(state==Renderer.State.All) state=Renderer.State.Normal;
WindowManager.TextureState entry=NormalTextures.Bte[(int)(state)];
entry.BTZ=null;
// BtE is cleared and then assigned, so any earlier texture in this slot is dropped without being
// freed here.
entry.BtE=null;
entry.BtE=texture;
entry.BTx=false;
entry.BTY=Texture.RenderPass.BMR;
entry.BTy=mode;
entry.BTz=u0;
entry.BtA=v0;
entry.Bta=u1;
entry.BtB=v1;
entry.BtC=red;
entry.Btc=green;
entry.BtD=blue;
entry.Btd=alpha;
HasNormalTextures=true;
if(!LoadTextures()) {
	ReleaseTextures();
	HasNormalTextures=false;
	return false;
}
return true;}//SetTextureObject


internal bool SetOverlayObject(Renderer.State state, Texture texture, byte mode, float u0, float v0, float u1, float v1, float red, float green, float blue, float alpha) {
HasOverlayTextures=false;
OverlayIndex=-1;
OverlayName=null;
ReleaseOverlayTextures();
if(state==Renderer.State.All) state=Renderer.State.Normal;
WindowManager.TextureState entry=OverlayTextures.Bte[(int)(state)];
entry.BTZ=null;
entry.BtE=null;
entry.BtE=texture;
entry.BTx=false;
entry.BTY=Texture.RenderPass.BMR;
entry.BTy=mode;
entry.BTz=u0;
entry.BtA=v0;
entry.Bta=u1;
entry.BtB=v1;
entry.BtC=red;
entry.Btc=green;
entry.BtD=blue;
entry.Btd=alpha;
HasOverlayTextures=true;
if(!LoadOverlayTextures()) {
	ReleaseOverlayTextures();
	HasOverlayTextures=false;
	return false;
}
return true;}//SetOverlayObject


internal bool SetTextureObject(Texture texture) {
return SetTextureObject(Renderer.State.All,texture,(byte)0,0.0f,0.0f,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f);}//SetTextureObject


internal bool SetOverlayObject(Texture texture) {
return SetOverlayObject(Renderer.State.All,texture,(byte)0,0.0f,0.0f,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f);}//SetOverlayObject


/// <summary>
/// Returns only the slot 0 (Normal) name; other states are not reported.
/// </summary>
internal string GetNormalTextureName() {
	if(!HasNormalTextures) return null;
	return NormalTextures.Bte[0].BTZ;}//GetNormalTextureName


internal string GetOverlayTextureName() {
	if(!HasOverlayTextures) return null;
	return OverlayTextures.Bte[0].BTZ;}//GetOverlayTextureName



private bool LoadTextures() {
	int index;
	WindowManager.TextureState entry;
if(!HasNormalTextures) return true;
// Four slots, one per drawing state. Entries without a name are skipped, including those holding a
// caller-supplied texture object.
for(index=0;index<(int)(4);++index) {
	entry=NormalTextures.Bte[index];
	if(!string.IsNullOrEmpty(entry.BTZ)) {
		// A texture object is created once per slot and reused when the same slot is loaded again.
		if(entry.BtE==null) entry.BtE=new Texture(Host.Profile,"Button - Custom",false);
		if(!entry.BtE.A(entry.BTZ,entry.BTx,entry.BTY)) {
			Log2.LogStep("Could not load custom texture state "+index.ToString()+" <"+entry.BTZ+">");
			HasNormalTextures=false;
			entry.BtE=null;
			// Stops at the first failed slot; slots before it stay loaded, so callers release on
			// false.
			return false;
		}//if
	}//if
}//for
return true;}//LoadTextures


private bool LoadOverlayTextures() {
	int index;
	WindowManager.TextureState entry;
if(!HasOverlayTextures) return true;
for(index=0;index<(int)(4);++index) {
	entry=OverlayTextures.Bte[index];
	if(!string.IsNullOrEmpty(entry.BTZ)) {
		if(entry.BtE==null) entry.BtE=new Texture(Host.Profile,"Button - Custom",false);
		if(!entry.BtE.A(entry.BTZ,entry.BTx,entry.BTY)) {
			Log2.LogStep("Could not load custom texture state "+index.ToString()+" <"+entry.BTZ+">");
			HasOverlayTextures=false;
			entry.BtE=null;
			return false;
		}//if
	}//if
}//for
return true;}//LoadOverlayTextures


private void ReleaseTextures() {
	int index;
for(index=0;index<(int)(4);++index) {
	// Only entries loaded from a name are freed; object entries set with a null name are left to
	// their owner.
	if(StringUtil.a(NormalTextures.Bte[index].BTZ) && NormalTextures.Bte[index].BtE!=null) {
		NormalTextures.Bte[index].BtE.E();
		NormalTextures.Bte[index].BtE=null;
	}//if
}//for
return;}//ReleaseTextures


private void ReleaseOverlayTextures() {
	int index;
for(index=0;index<(int)(4);++index) {
	if(StringUtil.a(OverlayTextures.Bte[index].BTZ) && OverlayTextures.Bte[index].BtE!=null) {
		OverlayTextures.Bte[index].BtE.E();
		OverlayTextures.Bte[index].BtE=null;
	}//if
}//for
return;}//ReleaseOverlayTextures


///<summary>Basic input box.</summary>
private void Initialise() {
	// Kind Comma maps to the TextEdit standard texture, which gives the input box its look.
	State=new EditState();
	Kind=ButtonKind.Comma;
	IsInitialised=true;
	return;}//Initialise


///<summary>Set the maximum length if one is given.
///<para>maxLength: (int?) (default=null) Maximum size of the string.</para>
///</summary>
internal void SetMaxLengthIfSpecified(int? maxLength=null) {
	if(maxLength.HasValue) SetMaxLength(maxLength);
	return;}//SetMaxLengthIfSpecified


///<summary>Set the repeat flag.</summary>
public void RequestRedraw() {
	State.RepeatEnabled=true;
	return;}//RequestRedraw


///<summary>Set the formatted mode.</summary>
public void SetFormatted() {
	State.IsWordWrap=true;
	State.IsPassword=false;
	return;}//SetFormatted


///<summary>Set the display only mode.</summary>
public void SetDisplayOnly() {
	State.IsPassword=true;
	return;}//SetDisplayOnly


///<summary>Set the input box string.
///<para>text: (string) The string.</para>
///<para>notify: (bool) (default=false) Notify the listener if true.</para>
///</summary>
public void SetText(string text,bool notify=false) {
	if(StringUtil.a(text)) B(text); else B("");
	// The caret is clamped to the last character, not past it, so after SetText it never sits at
	// the end of non-empty text; empty text gives -1, which the next line raises to 0.
	if(State.CaretIndex>=TextExtensions.Length(State.Text)) State.CaretIndex=TextExtensions.Length(State.Text)-1;
	if(State.CaretIndex<0) State.CaretIndex=0;
	if(notify && HasSource(false) && n()) {
		ButtonSnapshot snapshot=CreateRequest();
		// Index 0 tells the listener the box is still open, 1 that it is closed.
		snapshot.Index=(HasPendingSubmit()) ? 0 : 1;
		Activate(snapshot);
	}//if
	return;}//SetText


///<summary>Integer box.
///<para>value: (int) ...</para>
///</summary>
public void SetIntegerText(int value) {
	SetText(value.ToString());
	State.ClickState=ClickMode.Word;
	return;}//SetIntegerText


///<summary>Decimal number box.
///<para>text: (string) ...</para>
///</summary>
private void SetFloatText(string text) {
	// Decimal boxes are capped at 63 characters before the text is set, so longer text is cut.
	SetMaxLength(63);
	SetText(text,false);
	State.ClickState=ClickMode.Line;
	return;}//SetFloatText


///<summary>String box with a maximum length.
///<para>text: (string) ...</para>
///</summary>
private void SetStringText(string text, int maxLength) {
	SetMaxLength(maxLength);
	SetText(text,false);
	State.ClickState=ClickMode.All;
	return;}//SetStringText


///<summary>True if the input box has a value.</summary>
public bool HasText() {
	if(IsActive3) return TextExtensions.HasText(State.Text);
	return az();
}//HasText


///<summary>Get the input box string.
///<para>return: (string) The string.</para>
///</summary>
public string GetText() {
	if(!HasText()) return "";
	if(IsActive3) return TextExtensions.Text(State.Text);
	return a(0);
}//GetText


///<summary>Get the value as an integer.
///<para>return: (int?) The containing integer.</para>
///</summary>
public int? GetNullableInt() {
	int value;
// While editing, the live buffer is parsed; otherwise the stored line 0 text is. Text that does
// not parse gives null, not zero.
if(IsActive3) return(int.TryParse(TextExtensions.Text(State.Text),out value)) ? value : default(int?);
if(A(0)) {
	int parsed;
	return(int.TryParse(a(0),out parsed)) ? parsed : default(int?);
}//if
return null;}//GetNullableInt


///<summary>Get the value as a short.
///<para>return: (short?) The containing integer.</para>
///</summary>
public short? GetNullableShort() {
	int? value=GetNullableInt();
	// A null value fails both comparisons and lands in the log-and-null branch.
	if(value>=short.MinValue && value<=short.MaxValue) return (short)(value.Value);
	Log2.LogStep("Not a short value.");
	return null;}//GetNullableShort


///<summary>Get the value as an unsigned short.
///<para>return: (ushort?) The containing integer.</para>
///</summary>
public ushort? GetNullableUShort() {
	int? value=GetNullableInt();
	if(value>=ushort.MinValue && value<=ushort.MaxValue) return (ushort)(value.Value);
	Log2.LogStep("Not a ushort value.");
	return null;}//GetNullableUShort


///<summary>Get the value as a signed byte.
///<para>return: (sbyte?) The containing integer.</para>
///</summary>
public sbyte? GetNullableSByte() {
	int? value=GetNullableInt();
	if(value>=sbyte.MinValue && value<=sbyte.MaxValue) return (sbyte)(value.Value);
	Log2.LogStep("Not a sbyte value.");
	return null;}//GetNullableSByte


///<summary>Get the value as an integer.
///<para>return: (int) The containing integer, or zero.</para>
///</summary>
public int GetIntOrZero() {
	int? value=GetNullableInt();
	return value.HasValue ? value.Value : 0;}//GetIntOrZero


///<summary>Set the maximum number of characters that can be entered.
///<para>maxLength: (int?) (default=null) The max length, null or not positive means unlimited.</para>
///</summary>
public void SetMaxLength(int? maxLength=null) {
	State.MaxLength=maxLength;
	if(maxLength>0 && TextExtensions.HasText(State.Text)) {
		// Trimming uses the new limit right away; a null or non-positive limit never trims.
		if(TextExtensions.Length(State.Text)>maxLength) State.Text.SetValue(State.Text.Value.Substring(0,State.MaxLength.Value));
	}//if
	return;}//SetMaxLength


///<summary>Set the sub type of the input box, if any.
///<para>mode: (ClickMode) Which type to set.</para>
///</summary>
public void SetInputMode(ClickMode mode) {
	State.ClickState=mode;
	return;}//SetInputMode


///<summary>Reset the text when the box is next activated.</summary>
private void SetSelectPending() {
	State.ShowCaret=true;
	return;}//SetSelectPending


///<summary>String box.
///<para>holder: (Engine.StringHolder) ...</para>
///<para>maxLength: (int?) (default=null) Maximum size of the string..</para>
///</summary>
public void BindString(Engine.StringHolder holder,int? maxLength=null) {
	if(holder==null) return;
	Binding.Alignment=BindingKind.SeventhAlt;
	Binding.StringValue=holder;
	if(maxLength.HasValue) SetMaxLength(maxLength);
	SetText(holder.Value);
	return;}//BindString


///<summary>Integer holder.
///<para>holder: (Engine.IntHolder) ...</para>
///<para>maxLength: (int?) (default=null) Maximum size of the string..</para>
///</summary>
public void BindInt(Engine.IntHolder holder,int? maxLength=null) {
	if(holder==null) return;
	Binding.Alignment=BindingKind.Third;
	Binding.IntValue=holder;
	if(maxLength.HasValue) SetMaxLength(maxLength);
	SetIntegerText(holder.A());
	return;}//BindInt


///<summary>Short holder.
///<para>holder: (Engine.ShortHolder) ...</para>
///<para>maxLength: (int?) (default=null) Maximum size of the string..</para>
///</summary>
public void BindShort(Engine.ShortHolder holder,int? maxLength=null) {
	if(holder==null) return;
	Binding.Alignment=BindingKind.Fourth;
	Binding.ShortValue=holder;
	if(maxLength.HasValue) SetMaxLength(maxLength);
	SetIntegerText(holder.A());
	return;}//BindShort


///<summary>Unsigned short holder.
///<para>holder: (Engine.UShortHolder) ...</para>
///<para>maxLength: (int?) (default=null) Maximum size of the string..</para>
///</summary>
public void BindUShort(Engine.UShortHolder holder,int? maxLength=null) {
	if(holder==null) return;
	Binding.Alignment=BindingKind.FourthAlt;
	Binding.UShortValue=holder;
	if(maxLength.HasValue) SetMaxLength(maxLength);
	SetIntegerText(holder.A());
	return;}//BindUShort


///<summary>Set the input box handlers.
///<para>text: (string) The string.</para>
///<para>callback: (ButtonCallback) The update handler.</para>
///<para>maxLength: (int?) (default=null) Maximum size of the string..</para>
///</summary>
public void SetTextWithSettings(string text,ButtonCallback callback,int? maxLength=null) {
	// The handler is removed while the text is set so that setup does not fire it.
	SetUpdateHandler((ButtonCallback)null);
	if(maxLength.HasValue) SetMaxLength(maxLength);
	SetText(text,false);
	SetUpdateHandler(callback);
	return;}//SetTextWithSettings


///<summary>Set the change handler.
///<para>handler: (WindowManager.DialogCancelHandler) The change handler.</para>
///</summary>
public void SetFocusTarget(WindowManager.DialogCancelHandler handler) {
	State.Validator=handler;
	return;}//SetFocusTarget


private void SetChangeHandler(WindowManager.ActivateHandler handler) {
	State.Decorator=handler;
}//SetChangeHandler


///<summary>Blink the caret.
///<para>return: (bool) True if input box is focused.</para>
///</summary>
private bool UpdateCaretBlink() {
	if(State.Mode==0) {
		if(State.IsLocked) {
			State.IsLocked=false;
			Host.ab();
		}//if
		return false;
	}//if
	if(!IsPressed) {
		IsPressed=true;
		Host.ab();
	}//if
	double now=Host.Profile.Time;
	// The caret visibility flips every 0.3 seconds of host time. The method returns true every
	// frame while the box is open.
	if(now-lastBlinkTime>=0.3) {
		State.IsLocked=!State.IsLocked;
		RefreshCaret();
		lastBlinkTime=now;
	}//if
	return true;}//UpdateCaretBlink


///<summary>Refresh the shown text.</summary>
private void RefreshCaret() {
	if(!IsActive3) return;
	A(State.Text);
	Host.ab();
	return;}//RefreshCaret


///<summary>Move the pointer to the centre and activate the input box.</summary>
internal void CentreAndActivate() {
	Engine.Dimension bounds=am();
	// The centre is cut down to whole pixels. For example, X 10, W 25 gives 22.
	int x=(int)(bounds.X+bounds.W*0.5f),y=(int)(bounds.Y+bounds.H*0.5f);
	// The pointer is moved by pushing a forced position, sending the move, then clearing the
	// override.
	Host.A((Microsoft.Xna.Framework.Vector2?)new Microsoft.Xna.Framework.Vector2(x,y));
	Host.WJ.A(x,y);
	Host.A((Microsoft.Xna.Framework.Vector2?)null);
	// The input box's Activate: a bare Activate() binds to the button's focus one and leaves the box closed.
	Activate((sbyte)1);
	return;}//CentreAndActivate


///<summary>Activate the input box.</summary>
internal void Activate(sbyte mode=1) {
// Activating twice does nothing, so the Decorator callback and the activation event fire only once
// per open.
if(IsActive3) return;
if(State.Decorator!=null) State.Decorator();
State.Mode=mode;
// A pending select clears the stored text before the buffer is picked up, so editing starts empty.
if(State.ShowCaret) B((string)null);
State.Text=Buffers[0];
if(State.Text.Value==null) State.Text.SetValue("");
// Activation puts the caret after the last character, unlike SetText, which clamps to the last
// character.
State.CaretIndex=TextExtensions.Length(State.Text);
IsActive3=true;
RaiseEvent(WindowManager.ButtonNotice.BRn);
if(Controller!=null && Controller.yn!=null) Controller.yn.C();
if(Controller!=null) Controller.Bd();
Press();
Host.ab();
return;}//Activate


///<summary>Set the text of the input box.
///<para>text: (string) The string.</para>
///</summary>
private void SetTextClamped(string text) {
	if(StringUtil.A(text)) {
		State.Text.SetValue("");
		return;
	}//if
	if(State.MaxLength>0 && text.Length>State.MaxLength.Value) {
		State.Text.SetValue(text.Substring(0,State.MaxLength.Value));
		return;
	}//if
	State.Text.SetValue(text);
	return;}//SetTextClamped


///<summary>Deactivate the input box.
///<para>reason: (int) How focus was lost.</para>
///</summary>
internal void Deactivate(int reason) {
	if(!IsActive3) return;
	if(State.Text==null) {
		Log2.LogStep("No text");
		return;
	}//if
	// Truncation happens before the value is shown and written to the binding, so the bound value
	// never goes over MaxLength.
	if(State.MaxLength>0 && TextExtensions.Length(State.Text)>State.MaxLength.Value) {
		State.Text.SetValue(State.Text.Value.Substring(0,State.MaxLength.Value));
	}//if
	A(State.Text);
	State.Mode=0;
	State.CaretIndex=0;
	IsPressed=false;
	IsActive3=false;
	if(Binding.StringValue!=null) {
		if(State.Text!=null) Binding.StringValue.Value=TextExtensions.Text(State.Text); else Binding.StringValue.Value="";
	}else if(Binding.IntValue!=null) Binding.IntValue.A(GetIntOrZero());
	else if(Binding.ShortValue!=null) Binding.ShortValue.A((short)(GetIntOrZero()));
	else if(Binding.UShortValue!=null) Binding.UShortValue.A((ushort)(GetIntOrZero()));
	// Reason 0 closes quietly with no loss-of-focus event. HandleMousePress uses 0 when a click
	// lands outside the box.
	if(reason!=0) RaiseEvent(WindowManager.ButtonNotice.BRN);
	if(HasSource(false) && n()) {
		ButtonSnapshot snapshot=CreateRequest();
		snapshot.Index=reason;
		Activate(snapshot);
	}else if(!NotifyChanged()) return;
	Host.ab();
	Host.S();
	return;}//Deactivate


///<summary>True if the input box is open.
///<para>return: (bool) True if open.</para>
///</summary>
public bool HasPendingSubmit() {
	return State.Mode!=0;}//HasPendingSubmit


///<summary>Paint the input box.</summary>
private void DrawEditBox() {
	TextRenderer renderer;
	WindowManager.DialogListItem metrics;
	float maskedCaretX,caretX;
	if(Host==null) return;
	metrics=Bo();
	// IsLocked is the blink phase; the caret is drawn only in the visible half of the blink.
	if(IsActive3 && State.IsLocked) {
		renderer=Host.Fonts.A(Layer,true);
		if(renderer==null) return;
		maskedCaretX=0.0f;
		renderer.SetCursorIndex(State.CaretIndex);
		if(A(0)) {
			if(!State.IsWordWrap) Bm(); else maskedCaretX=MeasureTextWidth();
		}else Host.A(Layer,Alignment,metrics.Bsd,Bounds,null,State.SpaceGlyph,Controller.Yz,true,WrapText);
		caretX=renderer.SetCursorIndex(-1);
		// For masked text, the position measured after the mask glyphs takes the place of the
		// renderer's cursor position.
		if(maskedCaretX>0.0f) caretX=maskedCaretX;
		renderer.SetColourComponents(BaseColour.R,BaseColour.G,BaseColour.B,BaseColour.A*0.4f);
		if(metrics.BsD.X>0.0f && metrics.BsD.Y>0.0f) renderer.SetScale(TextScaleX*metrics.BsD.X*@as(),TextScaleY*metrics.BsD.Y*aT()*1.5f);
		else renderer.SetScale(TextScaleX*@as(),TextScaleY*aT()*1.5f);
		renderer.DrawTextCentred(caretX,Bounds.Y+Bounds.H*0.5f,State.CaretGlyph,true);
		BO();
		Host.Profile.aa();
		return;
	}//if
	if(!State.IsWordWrap) {Bm();return;}
	MeasureTextWidth();
	return;}//Draw


///<summary>Paint the string as masking glyphs.
///<para>return: (float) The caret position after the last glyph.</para>
///</summary>
private float MeasureTextWidth() {
	TextRenderer renderer;
	WindowManager.DialogListItem metrics;
	float caretX,glyphWidth,startX;
	int count,index;
	if(Host==null) return 0.0f;
	metrics=Bo();
	if(!A(0)) return 0.0f;
	renderer=Host.Fonts.A(Layer,true);
	if(renderer==null) return 0.0f;
	caretX=0.0f;
	glyphWidth=renderer.MeasureTextWidth("*",true,true);
	count=Ba().Length;
	startX=Bounds.X;
	for(index=0;index<count;++index) {
	Host.A(Layer,Alignment,metrics.Bsd,Bounds,null,State.MaskGlyph,Controller.Yz,true,WrapText);
	// Bounds.X is moved by hand for each glyph and put back afterwards; an exception in this loop
	// would leave the box shifted.
	Bounds.X+=glyphWidth;
	}//for
	caretX=Bounds.X+glyphWidth*0.5f;
	Bounds.X=startX;
	// The caret is kept within the right edge of the box.
	if(caretX>Bounds.X+Bounds.W) caretX=Bounds.X+Bounds.W;
	return caretX;}//MeasureTextWidth


///<summary>Hit the input box.</summary>
private void HandleMousePress() {
	// On touch devices, editing goes to the host's dialog and the text comes back through
	// HandleMouseRelease.
	if(Host.Ws || DeviceDetector.IsHybridPhoneOrTablet()) {
		if(!IsActive3 && !Host.aN()) {
			Activate(2);
			pendingHolder=new Engine.StringHolder(State.Text.Value);
			Host.A(State.ClickState,State.IsWordWrap,State.IsPassword);
			Host.A((string)null,(string)null,pendingHolder,new WindowManager.DialogCallback(HandleMouseRelease),(int?)null,(WindowManager.DialogCancelHandler)null,(ClickMode?)null,(int?)null);
			return;
		}//if
		Log2.LogStep("Not handling mouse press.");
		return;
	}//if
	if(State.Mode!=0) {
		int index;
	if(Host.A(Bounds,null)) {
	if(State.Text!=null) {
		TextRenderer renderer=Host.Fonts.A(Layer,true);
		WindowManager.DialogListItem metrics=Bo();
		if(renderer!=null) {
			int caret=-1;
			BO();
			for(index=0;index<State.Text.Value.Length;++index) {
				string prefix=State.Text.Value.Substring(0,index);
				float charX=Bounds.X+metrics.Bsd+renderer.MeasureTextWidth(prefix,true,true);
				// Picks the first character whose left edge lies at or right of the pointer;
				// setting index to the length ends the loop.
				if(Host.WW.X<=charX) caret=index;
				if(caret>=0) index=State.Text.Value.Length;
			}//for
			if(caret<0) caret=State.Text.Value.Length;
			State.CaretIndex=caret;
			// Same clamp as SetText: the caret cannot be placed after the last character.
			if(State.CaretIndex>=State.Text.Value.Length) State.CaretIndex=State.Text.Value.Length-1;
			if(State.CaretIndex<0) State.CaretIndex=0;
			RefreshCaret();
			return;
		}//if
	}//if
	}else {
	Deactivate(0);
	}//if
	return;
	}//if
	Activate((sbyte)1);
}//HandleMousePress


private void HandleMouseRelease(WindowManager.DialogResult result) {
	// The dialog text is written into the buffer before Deactivate, so the binding and the
	// listener see the edited value.
	SetTextClamped(pendingHolder?.Value);
	Deactivate(2);
	if(pendingHolder==null) {
		Log2.LogNoteH(null);
		return;
	}//if
	SetText(pendingHolder.Value);
	pendingHolder=null;
	return;}//HandleMouseRelease


///<summary>True if command has been done.
///<para>key: (KeyCode) Command type.</para>
///<para>return: (bool) True if the command was handled.</para>
///</summary>
private bool HandleKeyCommand2(KeyCode key) {
if(!IsActive3) return false;
if(State.Text?.Value==null) {
	Log2.LogNoteR(null);
	return true;
}//if
switch(key) {
case KeyCode.MU:
case KeyCode.mJ:
case KeyCode.mK:
case KeyCode.mi:
case KeyCode.mz:
case KeyCode.NG:
case KeyCode.ng:
case KeyCode.mg: return HandleKeyCommand(key);
case KeyCode.nn: return false;
case KeyCode.MY:
if(Display.aG() && !Display.aE() && !Display.ag() && !Display.ae()) {
	CanPaste();
	return true;
}//if
break;
case KeyCode.nP:
if(Display.af() && !Display.aE() && !Display.ag() && !Display.ae()) {
	PasteFromClipboard();
	return true;
}//if
break;
}//switch
return false;}//HandleKeyCommand2


///<summary>Type a character onto the input box.
///<para>character: (char) The character.</para>
///<para>key: (KeyCode?) (default=null) Command type.</para>
///<para>return: (bool) True if successful.</para>
///</summary>
private bool InsertCharacter(char character, KeyCode? key=null) {
	int length;
	bool isMinus,isPoint,isDigit;
	KeyCode? pressed;
	KeyCode expected;
	if(Display.aH()) return false;
	if(State.Text.Value==null) {
		Log2.LogNoteR(null);
		return false;
	}//if
	length=State.Text.Value.Length;
	// A full box swallows the keystroke as handled rather than rejecting it.
	if(State.MaxLength>0 && length>=State.MaxLength) return true;
	if(State.ClickState==ClickMode.Word || State.ClickState==ClickMode.Line) {
		pressed=key;
		expected=KeyCode.Nw;
		// The key code test works the same as a minus or point character, for keypad keys.
		isMinus=pressed.GetValueOrDefault()==expected && pressed.HasValue || character=='-';
		pressed=key;
		expected=KeyCode.Nx;
		isPoint=pressed.GetValueOrDefault()==expected && pressed.HasValue || character=='.';
		isDigit=character>='0' && character<='9';
		if(State.ClickState==ClickMode.Word) {
			// Word mode is for integers: minus only as the first character and only once. The
			// point is let through the class test, but the loop below blocks it only when a point
			// is already present.
			if(isMinus && length>0) return false;
			if(!isDigit && !isMinus && !isPoint) return false;
			int minusIndex;
			for(minusIndex=0;minusIndex<(int)(length);++minusIndex) {
				if(State.Text.Value[minusIndex]=='-' && isMinus) return false;
			}//for
			int pointIndex;
			for(pointIndex=0;pointIndex<(int)(length);++pointIndex) {
				if(State.Text.Value[pointIndex]=='.' && (isPoint || isMinus)) return false;
			}//for
		}//if
		if(State.ClickState==ClickMode.Line) {
			if(!isDigit && !isPoint) return false;
			if(length>0 && State.Text.Value[length-1]=='.' && isPoint) return false;
			if(length==0 && isPoint) return false;
			// Line mode allows at most three digits unless one of the last three characters is a
			// point. For example, "123" rejects a fourth digit, but "1.2" accepts more.
			if(isDigit && length>=3 && State.Text.Value[length-3]!='.' && State.Text.Value[length-2]!='.' && State.Text.Value[length-1]!='.') return false;
		}//if
	}else if(State.ClickState==ClickMode.All) {
		pressed=key;
		expected=KeyCode.nM;
		if(pressed.GetValueOrDefault()==expected && pressed.HasValue) return false;
	}//if
	// Inserts at the caret, not at the end; ApplyEdit gets a caret step of 1.
	ApplyEdit(string.Concat(State.Text.Value.Substring(0,State.CaretIndex),character.ToString(),State.Text.Value.Substring(State.CaretIndex)),1,true);
	return true;}//InsertCharacter


///<summary>Copy the text to the clipboard.
///<para>return: (bool) True if successful.</para>
///</summary>
private bool CanPaste() {
	// Despite its name, this method copies the text to the clipboard. It returns false for empty
	// text or when the clipboard can't be opened or written.
	if(StringUtil.A(State.Text.Value)) return false;
	if(!App.Core.Clipboard.A()) return false;
	if(!App.Core.Clipboard.A(State.Text.Value)) return false;
	return true;}//CanPaste

}//Button


}//App.Widgets namespace
