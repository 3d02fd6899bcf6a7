/*
 * Holds one string behind a reader-writer lock. Every edit path (whole-text set, single or batched
 * patches, inserts, removals and search-replace) ends in SetText. SetText refuses read-only
 * containers, ignores text whose signature matches the stored one, optionally applies the
 * subclass's Transform and then raises OnTextChanged. TextChange tells callers whether text was
 * stored and whether it was transformed. Lookups and searches run on a snapshot taken through
 * GetText, and container equality compares signatures rather than instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Rhino.Runtime.Code.Text
{
  using Rhino.Runtime.Code.Storage;

  public class TextChange : EventArgs, IEquatable<TextChange>
  {
    /// <summary>
    /// The three shared instances are (false, false), (true, false) and (true, true); they are the
    /// only values the private constructor can be reached through.
    /// </summary>
    public static TextChange NoChange { get; } = new TextChange(false, false);
    public static TextChange TestSet { get; } = new TextChange(true, false);
    public static TextChange TextSetTransformed { get; } = new TextChange(true, true);

    public bool Success { get; }
    public bool Transformed { get; }

    private TextChange(bool changed, bool transformed)
    {
      Transformed = transformed;
      // A transformed change counts as a success even when changed is false.
      Success = changed || Transformed;
    }

    public bool Equals(TextChange other)
    {
      if (other == null) { return false; }
      return Success == other.Success && Transformed == other.Transformed;
    }

    public override bool Equals(object obj) => Equals(obj as TextChange);

    public override int GetHashCode()
    {
      // Combines both flags with the 17/23 multiply-add pattern; unchecked lets any overflow wrap
      // instead of throwing.
      unchecked
      {
        int hash = 17;
        hash = hash * 23 + Success.GetHashCode();
        hash = hash * 23 + Transformed.GetHashCode();
        return hash;
      }
    }
  }

  /// <summary>
  /// AlwaysTransform applies Transform on both paths, OnlyTransformOnSet only for Set(string), and
  /// OnlyTransformOnPatch only for the patch-based overloads.
  /// </summary>
  public enum TextTransformPolicy { AlwaysTransform, OnlyTransformOnSet, OnlyTransformOnPatch }

  public abstract class TextContainer : IEquatable<TextContainer>
  {
    /// <summary>
    /// Recursion support lets code running under the write lock, such as Transform, take the read
    /// lock again without an exception.
    /// </summary>
    readonly ReaderWriterLockSlim _textLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    string _text = string.Empty;
    bool _readonly = false;

    public TextTransformPolicy AutoTextTransformPolicy { get; set; } = TextTransformPolicy.AlwaysTransform;

    public bool IsReadOnly
    {
      get { return _readonly; }
      set { _readonly = value; OnTextReadOnlyChanged(); }
    }

    /// <summary>
    /// Signature of the stored text after any transform; it drives both change detection and
    /// equality.
    /// </summary>
    public string Signature { get; private set; } = string.Empty;

    public TextChange Set(string text)
    {
      var xformSet = TextTransformPolicy.OnlyTransformOnSet == AutoTextTransformPolicy
        || TextTransformPolicy.AlwaysTransform == AutoTextTransformPolicy;

      return SetText(text, xformSet);
    }

    public TextChange Set(TextPatch patch)
    {
      if (IsReadOnly) { throw new ReadOnlyTextException(); }

      // The patch is applied to a snapshot; if TryPatch fails, nothing is written and no event is
      // raised.
      if (GetText().TryPatch(patch, out var text))
      {
        var xformPatch = TextTransformPolicy.OnlyTransformOnPatch == AutoTextTransformPolicy
          || TextTransformPolicy.AlwaysTransform == AutoTextTransformPolicy;

        return SetText(text, xformPatch);
      }

      return TextChange.NoChange;
    }

    public TextChange Set(IEnumerable<TextPatch> patches)
    {
      if (IsReadOnly) { throw new ReadOnlyTextException(); }

      // Patches apply in order, each to the previous result, and failing ones are skipped. For
      // three patches where the second fails, the first and third are kept and stored with a
      // single SetText and a single OnTextChanged.
      bool patched = false;
      var text = GetText();
      foreach (var patch in patches)
      {
        if (text.TryPatch(patch, out var n))
        {
          patched = true;
          text = n;
        }
      }

      if (patched)
      {
        var xformPatch = TextTransformPolicy.OnlyTransformOnPatch == AutoTextTransformPolicy
          || TextTransformPolicy.AlwaysTransform == AutoTextTransformPolicy;

        return SetText(text, xformPatch);
      }

      return TextChange.NoChange;
    }

    public TextChange Insert(string text, TextPosition position, out TextPosition afterInsert)
    {
      // Defaults to the insert position and is moved to index + text.Length when both lookups
      // succeed. For "abc" inserted at index 5, it becomes the position of index 8.
      afterInsert = position;

      var change = Set(new TextPatch(position, text));

      if (TryGetIndex(position, out var posidx)
        && TryGetPosition(posidx + text.Length, out var ainspos))
      {
        afterInsert = ainspos;
      }

      return change;
    }

    /// <summary>
    /// The text argument only supplies a length and is not compared with the content. For "abc" at
    /// index 5, the patch removes indices 5 to 7, ending at the position of index 8.
    /// </summary>
    public TextChange Remove(string text, TextPosition position)
    {
      if (TryGetIndex(position, out var posidx)
        && TryGetPosition(posidx + text.Length, out var aremovepos))
      {
        return Set(new TextPatch(position, aremovepos, string.Empty));
      }

      return TextChange.NoChange;
    }

    public bool TryGetPosition(int index, out TextPosition position) =>
      GetText().TryGetPosition(index, out position);

    public bool TryGetIndex(TextPosition position, out int index) =>
      GetText().TryGetIndex(position, out index);

    public bool TryGetLine(int index, out string line) =>
      GetText().TryGetLine(index, out line);

    public bool TryGetLine(TextPosition position, out string line) =>
      GetText().TryGetLine(position, out line);

    public bool TryGetLastOpenParenthesis(int index, out int parenthesisIndex) =>
      GetText().TryGetLastOpenParenthesis(index, out parenthesisIndex);

    public bool TryGetLastOpenParenthesis(TextPosition position, out int parenthesisIndex) =>
      GetText().TryGetLastOpenParenthesis(position, out parenthesisIndex);

    public IEnumerable<TextSearchMatch> Search(ITextSearchCriteria criteria) =>
      criteria.GetMatches(GetText());

    public bool ReplaceFirst(ITextSearchReplaceCriteria criteria) => ReplaceFirst(criteria, out var m);
    public bool ReplaceFirst(ITextSearchReplaceCriteria criteria, out TextSearchMatch match)
    {
      match = null;
      // Invalid criteria return false before any search is made.
      if (!criteria.IsValid()) { return false; }

      var text = GetText();
      var m = criteria.GetMatches(text).FirstOrDefault();
      // The match is reported as soon as a replacement string is produced, even if SetText then
      // reports no change.
      if (m is { } && criteria.TryReplace(text, m, out var xf))
      {
        match = m;
        return Set(xf).Success;
      }

      return false;
    }
    public bool ReplaceFirst(TextPosition position, ITextSearchReplaceCriteria criteria) => ReplaceFirst(position, criteria, out var m);
    public bool ReplaceFirst(TextPosition position, ITextSearchReplaceCriteria criteria, out TextSearchMatch match)
    {
      match = null;
      if (!criteria.IsValid()) { return false; }

      var text = GetText();
      // Takes the earliest match at or after the given position, using TextPosition's ordering.
      var m = criteria.GetMatches(text).FirstOrDefault(m => m.Position >= position);
      if (m is { } && criteria.TryReplace(text, m, out var xf))
      {
        match = m;
        return Set(xf).Success;
      }

      return false;
    }

    public bool ReplaceAny(ITextSearchReplaceCriteria criteria) => ReplaceAny(criteria, out var m);
    public bool ReplaceAny(ITextSearchReplaceCriteria criteria, out IEnumerable<TextSearchMatch> matches)
    {
      matches = null;
      if (!criteria.IsValid()) { return false; }

      var text = GetText();
      var ms = criteria.GetMatches(text).ToArray();
      if (Replace(GetText(), criteria, ms, out var n))
      {
        var change = Set(n);
        // Matches are handed out only when the new text was actually stored.
        matches = change.Success ? ms : null;
        return change.Success;
      }

      return false;
    }

    public bool Replace(ITextSearchReplaceCriteria criteria, TextSearchMatch searchMatch)
    {
      var text = GetText();
      return criteria.TryReplace(text, searchMatch, out var xf) && Set(xf).Success;
    }

    public bool Replace(ITextSearchReplaceCriteria criteria, IEnumerable<TextSearchMatch> matches) =>
      Replace(GetText(), criteria, matches, out var n) && Set(n).Success;

    private bool Replace(string text, ITextSearchReplaceCriteria criteria, IEnumerable<TextSearchMatch> matches, out string xformed)
    {
      bool replaced = false;

      // Matches are replaced from the last position backwards, so each replacement leaves earlier
      // positions valid. With matches at 2 and 10, handling 2 first would shift the text that 10
      // refers to.
      foreach (var m in matches.OrderByDescending(m => m.Position))
      {
        if (criteria.TryReplace(text, m, out var xf))
        {
          text = xf;
          replaced = true;
        }
      }

      // Stays null when no match could be replaced, which callers treat as nothing to store.
      xformed = replaced ? text : null;

      return replaced;
    }

    protected string GetText()
    {
      _textLock.EnterReadLock();
      try
      {
        return _text;
      }
      finally
      {
        // The finally block releases the read lock only if it is held.
        if (_textLock.IsReadLockHeld) { _textLock.ExitReadLock(); }
      }
    }

    protected TextChange SetText(string text, bool transform)
    {
      if (IsReadOnly) { throw new ReadOnlyTextException(); }
      // A null text returns NoChange, with no write and no event.
      if (text == null) { return TextChange.NoChange; }

      var sig = StorageCharData.ComputeSignature(text);
      // The new text's signature is compared with the stored one; if they are equal, the lock,
      // Transform and event are all skipped.
      if (sig == Signature) { return TextChange.NoChange; }

      bool transformed = false;

      _textLock.EnterWriteLock();
      try
      {
        _text = text ?? string.Empty;
        if (transform && Transform(_text, out var xf))
        {
          _text = xf;
          transformed = true;
        }

        // Recomputed from the final text so that it reflects any transform.
        Signature = StorageCharData.ComputeSignature(_text);
      }
      finally
      {
        if (_textLock.IsWriteLockHeld) { _textLock.ExitWriteLock(); }
      }

      var change = TextChange.TestSet;
      if (transformed) { change = TextChange.TextSetTransformed; }

      // Raised after the write lock is released, so handlers can read or set the text without
      // running inside that lock.
      OnTextChanged(change);
      return change;
    }

    protected abstract void OnTextReadOnlyChanged();
    protected abstract void OnTextChanged(TextChange args);

    protected abstract bool Transform(string text, out string xformed);

    // string cast, equality, and hash code
    public static implicit operator string(TextContainer ct) => ct.GetText();
    public static bool operator !=(TextContainer left, TextContainer right) => !(left == right);
    /// <summary>
    /// True when both sides are null or their signatures match, so two separate containers with the
    /// same text compare equal.
    /// </summary>
    public static bool operator ==(TextContainer left, TextContainer right) =>
      ((left is null && right is null) || (!(left is null) && left.Equals(right)));

    public bool Equals(TextContainer other)
    {
      if (other is null) { return false; }
      return Signature == other.Signature;
    }

    public override bool Equals(object obj) => (obj as TextContainer) is { } n && Equals(n);
    /// <summary>
    /// The hash follows the text, so a container edited while used as a dictionary key or set
    /// member can no longer be found there.
    /// </summary>
    public override int GetHashCode() => Signature.GetHashCode();
  }
}
