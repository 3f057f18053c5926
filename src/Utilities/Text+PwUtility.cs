/*
 * Provides null-tolerant helpers for LocalizedText and a word wrapper that splits a string into
 * lines fitting a width. The extensions unwrap Value and defer to StringUtil, returning fixed
 * results when the object is null. WrapText measures character by character with the renderer,
 * breaks at a space, tab or punctuation mark before the overflow, and returns one measured
 * LocalizedText per line.
 */
using System;
using System.Collections.Generic;

namespace Utilities {
#region Public Static Classes

public static class TextExtensions {

#region Public Static Methods

public static string Text (
this LocalizedText value ) {
if ( value == null ) {
return null; }

return value.Value; }

public static int Length (
this LocalizedText value ) {
if ( value == null ) {
return 0; }

if ( value.Value == null ) {
return 0; }

return value.Value.Length; }

public static bool IsEmpty (
this LocalizedText value ) {
if ( value == null ) {
return true; }

return StringUtil.IsEmpty( value.Value ); }

public static bool HasText (
this LocalizedText value ) {
if ( value == null ) {
return false; }

return StringUtil.HasText( value.Value ); }


/// <summary>
/// Returns false if either side is null, so two null objects do not match.
/// </summary>
public static bool SameText (
this LocalizedText value,
LocalizedText other ) {
if ( value == null ) {
return false; }

if ( other == null ) {
return false; }

return StringUtil.AreEqual(
value.Value,
other.Value ); }

public static bool EqualsText (
this LocalizedText value,
string other ) {
if ( value == null ) {
return false; }

return StringUtil.AreEqual(
value.Value,
other ); }

public static bool StartsWithText (
this LocalizedText value,
string other ) {
if ( value == null ) {
return false; }

return StringUtil.StartsWith(
value.Value,
other ); }

public static bool StartsWithText (
this LocalizedText value,
LocalizedText other ) {
if ( value == null ) {
return false; }

if ( other == null ) {
return false; }

return StringUtil.StartsWith(
value.Value,
other.Value ); }

/// <summary>
/// A null value gives 0, the same result as a match at the start of the text.
/// </summary>
public static int IndexOfText (
this LocalizedText value,
string other ) {
if ( value == null ) {
return 0; }

return StringUtil.IndexOf(
value.Value,
other ); }

/// <summary>
/// Null on either side also gives 0.
/// </summary>
public static int IndexOfText (
this LocalizedText value,
LocalizedText other ) {
if ( value == null ) {
return 0; }

if ( other == null ) {
return 0; }

return StringUtil.IndexOf(
value.Value,
other.Value ); }

#endregion
}

public static class TextWrapper {

#region Public Static Methods

/// <summary>
/// Example with 10-unit characters, scale 1 and maxWidth 50: in "ab cd ef" the width reaches 50 at
/// 'd' and the walk back stops at the space, so "ab" is emitted and the next line restarts at 'c'
/// with width 20. The same happens at 'f', and the tail "ef" is added after the loop, giving "ab",
/// "cd", "ef". Returns null for empty text, a missing renderer or a non-positive measured width.
/// </summary>
public static LocalizedText[] WrapText (
string text,
float maxWidth,
float scale,
TextRenderer renderer ) {
if ( StringUtil.IsEmpty( text ) ) {
Log2.LogNoteD( );
return null; }

if ( renderer == null ) {
Log2.LogStep( "No font." );
return null; }

var whole = new LocalizedText( text );

whole.MeasureWidth( renderer );

if ( whole.MeasuredWidth == null || whole.MeasuredWidth <= 0 ) {
Log2.LogStep( "No text width." );
return null; }

// A string that fits in one line and has no newline is returned as its own measured object, so the
// caller gets a single entry and no copy.
if ( ( ( whole.MeasuredWidth.Value * scale ) < maxWidth ) && ( text.IndexOf( '\n' ) < 0 ) ) {
return new LocalizedText[] { whole }; }

var lines = new List <string>( );
var lineWidth = (Single) 0;
var lineStart = 0;
for ( var index = 0; index < text.Length; index++ ) {
if ( text[ index ] == '\n' ) {
if ( index > lineStart ) {
// Consecutive newlines produce empty lines, and a trailing newline leaves no extra line after it.
lines.Add( text.Substring( lineStart, ( index - lineStart ) ) ); } else if ( index == lineStart ) {
lines.Add( "" ); }

lineStart = ( index + 1 );
lineWidth = 0;
continue; }

lineWidth += renderer.MeasureCharAdvance( text[ index ], false, true ) * scale;
if ( lineWidth < maxWidth ) {
continue; }

// Walk back from the overflowing character to the nearest space, tab or punctuation. If none is
// found after the line start, cut at the overflowing character itself, splitting the word.
var breakAt = index;
if ( breakAt > 0 ) {
for ( ; ( ( breakAt > lineStart ) && ( !IsBreakChar( text[ breakAt ] ) ) ) ; breakAt-- ) {
; }

if ( breakAt <= lineStart ) {
breakAt = index; } }

// A punctuation mark at the break stays on the finished line, while a space or tab is left for the
// skip below.
if ( ( breakAt > 0 ) &&
( !IsWhitespace( text[ breakAt ] ) ) ) {
breakAt++; }

if ( breakAt > lineStart ) {
lines.Add( text.Substring( lineStart, ( breakAt - lineStart ) ) ); }

lineStart = breakAt;

for ( ; ( ( lineStart < text.Length ) && ( IsWhitespace( text[ lineStart ] ) ) ) ; lineStart++ ) {
; }

lineWidth = 0;
// Characters already scanned beyond the new line start are measured again so the carried-over
// width is correct.
for ( var carried = lineStart; carried <= index; carried++ ) {
lineWidth += renderer.MeasureCharAdvance( text[ carried ], false, true ) * scale; } }

// If the scan found no break and no newline, the unsplit measured object is returned.
if ( lines.Count == 0 ) {
return new LocalizedText[] { whole }; }

if ( lineStart < text.Length ) {
lines.Add( text.Substring( lineStart, ( text.Length - lineStart ) ) ); }

var result = new LocalizedText[ lines.Count ];

for ( var i = 0; i < result.Length; i++ ) {
result[ i ] = new LocalizedText( lines[ i ] ); }

for ( var i = 0; i < result.Length; i++ ) {
result[ i ].MeasureWidth( renderer ); }

return result; }

#endregion

#region Private Static Methods

private static bool IsBreakChar (
char value ) {
switch ( value ) {
case ' ' :
case '\t' :
case ',' :
case '.' :
case '!' :
case '?' :
return true; }

return false; }

private static bool IsWhitespace (
char value ) {
switch ( value ) {
case ' ' :
case '\t' :
return true; }

return false; }

#endregion
}

}

#endregion
