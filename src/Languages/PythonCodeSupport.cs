/*
 * Supplies Python editor completion triggered by a typed space or dot. The text before the caret
 * is mined for a token, its imports and simple assignments, which the subclass's TryEvaluate runs
 * to get live objects whose members are offered. Module suggestions combine configured names,
 * interpreter builtins cached after the first successful query, environment packages, and sibling
 * packages and .py files beside the stored script. GetCaretLocation classifies the caret by a
 * single character scan, and TryGetFunctionArgument finds which call argument holds the caret.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages;

public class PythonLanguageSupportConfigs
{
    public PythonLanguageSupportCompletionConfigs Completion { get; } = new PythonLanguageSupportCompletionConfigs();
}
public class PythonLanguageSupportCompletionConfigs
{
    /// <summary>
    /// A HashSet, so adding the same module name twice lists it once.
    /// </summary>
    public ICollection<string> Modules { get; } = new HashSet<string>();
    public bool IncludePrivateMembers { get; set; }
}
public abstract class PythonLangugeSupport<TCode> : LanguageSupport<TCode> where TCode : Code
{
    #region Helpers
    protected enum CaretLocation
    {
        Comment,
        CommentBlock,
        StringLiteral,
        Code,
        Outside
    }
    /// <summary>
    /// Matches any line starting with from or import followed by whitespace; such lines are copied
    /// verbatim into bootstrap source.
    /// </summary>
    private static readonly Regex s_extractor =
        new Regex(@"^(from|import)\s", RegexOptions.Multiline);
    /// <summary>
    /// Captures the dotted name after from or import at the end of a line, allowing a trailing "
    /// import ". For "from os.path import " the token is "os.path"; a bare "import " does not
    /// match.
    /// </summary>
    private static readonly Regex s_module =
        new Regex(@"(from|import)\s+(?<token>[a-zA-Z_]+[a-zA-Z0-9_\.]*)( +import +)?$", RegexOptions.Multiline);
    /// <summary>
    /// Matches a triple-quoted block whose body stays on one line, apart from an optional line
    /// break after the opening and before the closing quotes, since "." does not cross newlines
    /// here.
    /// </summary>
    private static readonly Regex s_blockComment =
        new Regex("('''|\"\"\")\\r?\\n?(.+?)\\r?\\n?('''|\"\"\")", RegexOptions.Multiline);
    protected const char DOT = '.';
    protected const char SPACE = ' ';
    protected const char PARENTHESIS = '(';
    protected const char PRIVATE = '_';
    protected const string EVAL_OBJECTNAME = "__pylspobj__";
    protected const string EVAL_MODULENAME = "__pylspmod__";
    #endregion
    protected readonly PythonLanguageSupportConfigs m_configs;
    public PythonLangugeSupport(PythonLanguageSupportConfigs configs)
    {
        m_configs = configs;
    }
    /// <summary>
    /// Only a space or a dot triggers evaluation; any other character returns false with null
    /// completions.
    /// </summary>
    protected bool TryEvaluteComplete(
        SupportRequest request,
        TCode code,
        string text,
        int position,
        char character,
        out IEnumerable<CompletionInfo>? completions)
    {
        completions = null;
        // SPACE
        if (character == SPACE)
        {
            return TryEvaluteOnSpace(request, code, text, position, out completions);
        }
        // DOT
        else if (character == DOT)
        {
            return TryEvaluteOnDot(request, code, text, position, out completions);
        }
        return false;
    }
    /// <summary>
    /// Succeeds only when bootstrap source was built and evaluating the token yields a non-null
    /// object, whose members become the completions.
    /// </summary>
    protected bool TryEvaluteOnDot(
        SupportRequest request,
        TCode code,
        string text,
        int position,
        out IEnumerable<CompletionInfo>? completions)
    {
        completions = null;
        // Get the token before DOT
        if (TryCreateEvaluateSource(text, position, out string token, out string boostrapText) &&
            TryEvaluate(request, code, boostrapText, token, out object? member) && member != null)
        {
            completions = CompleteMembers(request, member);
            return true;
        }
        return false;
    }
    protected bool TryEvaluteOnSpace(SupportRequest request, TCode code, string text, int position, out IEnumerable<CompletionInfo>? completions)
    {
        completions = null;
        // position is the 1-based index of the typed space, so filterPosition is both its 0-based
        // index and the length of the text before it. For "from " with position 5 the token is
        // "from".
        int filterPosition = position - 1;
        if (text.Substring(0, filterPosition).TryGetToken(filterPosition, out string token))
        {
            switch (token)
            {
                case "from":
                    completions = CompleteModules(request, code);
                    return true;
                case "import":
                    // do we have token before that would give us module name
                    if (text.TryGetLine(filterPosition, out string line))
                    {
                        // For a line like "from os import ", "os" is imported as __pylspmod__ and
                        // its members are listed. If no module is found or evaluation fails,
                        // module names are offered instead.
                        if (TryExtractModuleToken(line, out string module) &&
                            TryEvaluate(request, code, $"import {module} as {EVAL_MODULENAME}", EVAL_MODULENAME, out object? moduleObj) && moduleObj != null)
                        {
                            completions = CompleteMembers(request, moduleObj);
                            return true;
                        }
                        completions = CompleteModules(request, code);
                        return true;
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs the code through the request's editor context Send callback when there is one, else on
    /// the calling thread. Any exception is swallowed and yields false; the flag is read only after
    /// Send returns.
    /// </summary>
    protected bool TryEvaluteInContext(SupportRequest request, TCode code, RunContext context)
    {
        bool success = false;
        var callingContext = request.EditorContext;
        if (callingContext != null)
        {
            callingContext.Send((_) =>
            {
                try
                {
                    code.Run(context);
                    success = true;
                }
                catch { }
            }, null);
        }
        else
        {
            try
            {
                code.Run(context);
                success = true;
            }
            catch { }
        }
        return success;
    }
    protected bool TryCreateEvaluateSource(string text, int position, out string token, out string? boostrapSource)
    {
        boostrapSource = null;
        // For "a.b." the text before the dot gives token "a.b", split into "a" and "b" to find
        // assignments to either part.
        int positionOfDot = position - 1;
        string textBeforeDot = text.Substring(0, positionOfDot);
        if (textBeforeDot.TryGetToken(positionOfDot, out token))
        {
            var parts = token.Split(DOT);
            // Add imports before the position of the dot
            if (text.TryGetPosition(positionOfDot, out TextPosition textPosition))
            {
                int lineNumber = 1;
                var segmentBuilder = new StringBuilder();
                // Triple-quoted blocks are reduced to their quotes and the same count of newlines.
                // Import-like text inside them is dropped while line numbers still match
                // textPosition.
                var segment = s_blockComment.Replace(textBeforeDot, m => m.Groups[1].Value + " " + new string('\n', m.Value.Count(ch => ch == '\n')) + m.Groups[3].Value);
                foreach (var cline in segment.ToLinesLazy())
                {
                    // On the caret's own line only a module token is kept, written as "import
                    // module", and the scan stops there.
                    if (lineNumber == textPosition.LineNumber)
                    {
                        if (!TryExtractModuleToken(cline, out string module))
                        {
                            break;
                        }
                        segmentBuilder.Append("import ");
                        segmentBuilder.AppendLine(module);
                        break;
                    }
                    if (s_extractor.IsMatch(cline))
                    {
                        segmentBuilder.AppendLine(cline);
                    }
                    // get object assignment
                    else
                    {
                        string osrc = string.Join("|", parts);
                        if (new Regex($"({osrc})\\s*=\\s*"
                            + "[a-zA-Z0-9]+$", RegexOptions.Multiline).IsMatch(cline))
                        {
                            segmentBuilder.AppendLine(cline.TrimStart());
                        }
                    }
                    lineNumber++;
                }
                boostrapSource = segmentBuilder.ToString();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Counts commas at depth zero between the last open parenthesis and position. For "f(a, g(b,
    /// c), " argindex is 2, because the comma inside g(...) sits at depth 1.
    /// </summary>
    protected bool TryGetFunctionArgument(string text, int position, out int parensIndex, out int argindex)
    {
        argindex = 0;
        if (text.TryGetLastOpenParenthesis(position, out parensIndex))
        {
            argindex = 0;
            int subCodeDepth = 0;
            for (int i = parensIndex + 1; i < position; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '(' or '[' or '{':
                        subCodeDepth++;
                        break;
                    case ')' or ']' or '}':
                        subCodeDepth--;
                        break;
                    case ',':
                        if (subCodeDepth == 0)
                        {
                            argindex++;
                        }
                        break;
                }
            }
            return true;
        }
        return false;
    }
    #region Completion
    protected virtual IEnumerable<CompletionInfo> CompleteModules(SupportRequest request, TCode code)
    {
        foreach (var module in m_configs.Completion.Modules)
        {
            yield return new CompletionInfo(module, CompletionKind.Module);
        }
        // Builtins are queried only while the cache is empty, so a failed or empty query is
        // retried next time. Being an iterator, the query runs when enumeration reaches here, not
        // when CompleteModules is called.
        if (!_builtinModules.Any() &&
            TryEvaluate(request, code, "import sys", "sys.builtin_module_names", out IEnumerable<string>? builtins))
        {
            _builtinModules = builtins;
        }
        IEnumerable<string> queriedBuiltins = _builtinModules;
        if (!m_configs.Completion.IncludePrivateMembers)
        {
            // Names starting with "_" are dropped, and empty names are excluded as well.
            queriedBuiltins = queriedBuiltins.Where(i => i.Length >= 1 && i[0] != PRIVATE);
        }
        foreach (var builtin in queriedBuiltins)
        {
            yield return new CompletionInfo(builtin, CompletionKind.Module);
        }
        // Add installed packages
        if (code.Environ is IEnviron environ)
        {
            foreach (var package in environ.QueryPackages())
            {
                yield return new CompletionInfo(package.Id, CompletionKind.Module);
            }
        }
        // Code module files
        if (code.HasStorage && code.Storage.Uri is var uri)
        {
            if (uri != null && uri.IsFile)
            {
                var caretPath = uri.ToPath();
                if (caretPath != null && File.Exists(caretPath))
                {
                    var name = Path.GetFileName(caretPath);
                    var dir = Path.GetDirectoryName(caretPath);
                    if (string.IsNullOrWhiteSpace(dir))
                    {
                        yield break;
                    }
                    foreach (var subdir in Directory.GetDirectories(dir))
                    {
                        if (File.Exists(Path.Combine(subdir, "__init__.py")))
                        {
                            yield return new CompletionInfo(Path.GetFileName(subdir), CompletionKind.Module);
                        }
                    }
                    foreach (var filename in Directory.GetFiles(dir, "*.py"))
                    {
                        if (!Path.GetFileName(filename).Equals(name, System.StringComparison.OrdinalIgnoreCase))
                        {
                            yield return new CompletionInfo(Path.GetFileNameWithoutExtension(filename), CompletionKind.Module);
                        }
                    }
                }
            }
        }
        yield break;
    }
    #endregion
    #region Extract and Create Eval Source Helpers 
    /// <summary>
    /// Scans with a 1-based counter and returns the state before the character at position, along
    /// with that character; positions past the end give Outside. For 'x = "a"' with position 7, the
    /// quote at 5 set StringLiteral, so the closing quote reports StringLiteral.
    /// </summary>
    protected static CaretLocation GetCaretLocation(string text, int position, out char character)
    {
        character = '\0';
        var locationType = CaretLocation.Code;
        int i = 1;
        char previous = '\0';
        bool isDoubleQuoted = false;
        foreach (var c in text)
        {
            if (i == position)
            {
                character = c;
                return locationType;
            }
            switch (c)
            {
                case '"' or '\'':
                    switch (locationType)
                    {
                        case CaretLocation.CommentBlock:
                            // When a triple block closes, the first of three matching quotes
                            // returns to Code. The second reopens a StringLiteral that the third
                            // closes, ending in Code.
                            locationType = Is3BlockQuotes(i - 1, text, c) && c == (isDoubleQuoted ? '"' : '\'')
                                ? CaretLocation.Code : locationType;
                            break;
                        case CaretLocation.StringLiteral:
                            locationType = (CaretLocation.StringLiteral == locationType && c == (isDoubleQuoted ? '"' : '\'') && previous != '\\')
                                ? CaretLocation.Code : locationType;
                            break;
                        case CaretLocation.Code:
                            locationType = Is3BlockQuotes(i - 1, text, c)
                                ? CaretLocation.CommentBlock : CaretLocation.StringLiteral;
                            isDoubleQuoted = c == '\"';
                            break;
                    }
                    break;
                case '\n':
                    // A newline ends a comment or single-quoted string but not a triple-quoted
                    // block.
                    locationType = (locationType == CaretLocation.Comment || CaretLocation.StringLiteral == locationType)
                        ? CaretLocation.Code : locationType;
                    break;
                case '#':
                    locationType = CaretLocation.Code == locationType
                        ? CaretLocation.Comment : locationType;
                    break;
            }
            previous = c;
            i++;
        }
        return CaretLocation.Outside;
    }
    private static bool Is3BlockQuotes(int index, string text, char quote)
    {
        // index is the 0-based position of the current quote. Returns true when the next two
        // characters are the same quote.
        return text.Length > index + 2 && text[index + 1] == quote && text[index + 2] == quote;
    }
    private bool TryExtractModuleToken(string line, out string module)
    {
        module = null;
        var match = s_module.Match(line);
        if (match.Success)
        {
            module = match.Groups["token"].Value;
            return true;
        }
        return false;
    }
    #endregion
    #region Abstracted Methods
    /// <summary>
    /// Implementations run text as setup source and read token back, as a sequence or a single
    /// value. For example, CompleteModules runs "import sys" and reads "sys.builtin_module_names".
    /// </summary>
    protected abstract bool TryEvaluate<T>(SupportRequest request, TCode code, string text, string token, out IEnumerable<T> values);
    protected abstract bool TryEvaluate<T>(SupportRequest request, TCode code, string text, string token, out T value);
    #endregion
    private IEnumerable<string> _builtinModules = Enumerable.Empty<string>();
}
