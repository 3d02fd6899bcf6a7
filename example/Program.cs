// The host's part: a runtime folder, the built-in text languages and the local file storage site;
// then a Code from each file given on the command line and from a text with a hash-bang line.
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage.Local;

if (args.Length < 1)
{
  Console.Error.WriteLine("usage: example <runtime folder> [file ...]");
  return 1;
}

RhinoCode.SetDirectory(args[0]);
RhinoCode.Languages.RegisterPlainText();
RhinoCode.Languages.RegisterJson();
RhinoCode.Languages.RegisterYaml();
RhinoCode.Languages.RegisterGitDotFile();
RhinoCode.StorageSites.Register(new ConsoleFileStorageSite());

foreach (var path in args.Skip(1))
{
  if (RhinoCode.TryCreateCode(new Uri(Path.GetFullPath(path)), out Code code))
    Print(code);
  else
    Console.WriteLine($"{path}: no code (no language claims it, or it can not be read)");
}

Print(RhinoCode.CreateCode("#! rhinocode.builtin.yaml\nname: example"));
return 0;

static void Print(Code code)
{
  string text = code.Text;
  Console.WriteLine($"{code.Language.Id.Taxon}  \"{code.Title}\"  {text.Split('\n')[0].TrimEnd('\r')}");
}
