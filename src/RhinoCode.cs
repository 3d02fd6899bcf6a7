using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Logging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  /// <summary>
  /// Represents a collection of values related to defaults, configuration
  /// extension points, -- mostly runtime related that don't belong
  /// to a specific project or library.
  /// </summary>
  public static partial class RhinoCode
  {
    private const string RHINOCODE_BLOCK_INTERNET_ENV_VAR = "RHINOCODE_BLOCK_INTERNET";
    private const string RHINOCODE_WEB_PROBE_URL_ENV_VAR = "RHINOCODE_WEB_PROBE_URL";

    /// <summary>
    /// Gets the base storage URI (rhinocode:///).
    /// </summary>
    public static Uri Base { get; } =
      new Uri("rhinocode:///");

    /// <summary>
    /// Gets a reference back to the tool's home directory.
    /// </summary>
    private static string s_rootDir = null;
    public static string Directory
    {
      get => s_rootDir ?? DefaultDirectory;
      private set => s_rootDir = value;
    }

    /// <summary>
    /// Sets the directory path for the RhinoCode runtime to use for logs,
    /// staging and caching and general configuration.
    /// </summary>
    public static void SetDirectory(string path)
    {
      if (string.IsNullOrWhiteSpace(path))
        throw new ArgumentException("path can not be null or empty");

      // store new root dir
      Directory = path;

      // bootstrap required deps:
      // dispose of the logger (if any)
      (Logger as IDisposableLogger)?.Dispose();

      // recreate the logger with a new root path
      Logger = new Logger(LogsDirectory);
    }

    /// <summary>
    /// Purges the directory of old files.
    /// </summary>
    public static Task RunPurgeAsync() => Task.Run(() =>
    {
      Logger.Purge();
      Stage.Purge();
    });

    /// <summary>
    /// Purges the directory of old files.
    /// </summary>
    public static Task RunPurgeAsync(TimeSpan before) => Task.Run(() =>
    {
      Logger.Purge(before);
      Stage.Purge(before);
    });

    /// <summary>
    /// Gets the user's profile directory.
    /// </summary>
    public static string UserProfile { get; } =
      Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    /// <summary>
    /// Gets a default directory path for the RhinoCode runtime to use for logs,
    /// staging and caching and general configuration.
    /// </summary>
    public static string DefaultDirectory { get; } =
      Path.Combine(UserProfile, ".rhinocode");
    
    /// <summary>
    /// Gets a default directory path for the RhinoCode runtime to use for logs,
    /// staging and caching and general configuration.
    /// </summary>
    public static string LogsDirectory { get => Path.Combine(Directory, "logs"); }

    /// <summary>
    /// Gets the current logger for the RhinoCode runtime.
    /// </summary>
    public static ILogger Logger { get; set; } =
      new Logger(LogsDirectory);

    /// <summary>
    /// Gets a list of well-known platforms.
    /// </summary>
    public static PlatformRegistry Platforms { get; } =
      new PlatformRegistry();

    /// <summary>
    /// Gets the list of well-known project server registries.
    /// </summary>
    public static ProjectServerRegistry ProjectServers { get; } =
      new ProjectServerRegistry();

    /// <summary>
    /// Gets a store of well-known languages
    /// </summary>
    public static LanguageRegistry Languages { get; } =
      new LanguageRegistry();

    /// <summary>
    /// Gets a store of well-known storage sites.
    /// </summary>
    public static StorageSiteRegistry StorageSites { get; } =
      new StorageSiteRegistry();

    /// <summary>
    /// Gets the well-known parameter converter registry.
    /// </summary>
    public static ParamConverterRegistry ParamConverters { get; } =
      new ParamConverterRegistry();

    /// <summary>
    /// Gets or sets a value indicating whether progress is reported to the console.
    /// </summary>
    public static bool ReportProgressToConsole { get; set; } = false;

    /// <summary>
    /// Gets the target architecture this herd of bugs happens to run on.
    /// </summary>
    public static TargetArchitecture TargetArchitecture
    {
      get
      {
        switch (RuntimeInformation.ProcessArchitecture)
        {
          case Architecture.Arm:
          case Architecture.Arm64:
            return TargetArchitecture.Arm64;
          default:
            return TargetArchitecture.X64;
        }
      }
    }

    /// <summary>
    /// Gets the target operating system this herd of bugs happens to run on.
    /// </summary>
    public static TargetOS TargetOS
    {
      get
      {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
          return TargetOS.macOS;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
          return TargetOS.Windows;
        if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
          return TargetOS.Linux;
        return TargetOS.Unix;
      }
    }

    /// <summary>
    /// Gets the target framework this herd of bugs happens to run on.
    /// </summary>
    public static TargetRuntime TargetRuntime
    {
      get
      {
        if (Environment.Version.Major >= 5
            || RuntimeInformation.FrameworkDescription.StartsWith(".NET Core", StringComparison.OrdinalIgnoreCase))
          return TargetRuntime.NETCoreApp;

        return TargetRuntime.NETFramework;
      }
    }

    /// <summary>
    /// Runs a process, redirecting the standard output and error to the logger
    /// </summary>
    public static async Task<ProcessResult> RunProcessAsync(
      string filename,
      string args,
      CancellationToken token,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      var stderr = string.Empty;
      var stdout = string.Empty;
      var code = await RunProcessAsync(
        filename, args,
        token,
        // std out
        (s, e) =>
        {
          stdout += e.Data + Environment.NewLine;
          if (string.IsNullOrWhiteSpace(e.Data))
            return;
          Logger.Info(e.Data);
        },
        // std error
        (s, e) =>
        {
          stderr += e.Data + Environment.NewLine;
          if (string.IsNullOrWhiteSpace(e.Data))
            return;
          Logger.Error(e.Data);
        },
        processConfigurator);
      return new ProcessResult(code.ExitCode, stdout, stderr);
    }

    /// <summary>
    /// Runs a process, redirecting given handlers.
    /// </summary>
    public static async Task<ProcessResult> RunProcessAsync(
      string filename,
      string args,
      CancellationToken token,
      DataReceivedEventHandler outputReceivedHandler,
      DataReceivedEventHandler errorReceivedHandler,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      // prepare the process
      var process = PrepareProcess(filename, args, processConfigurator);
      Logger.Info($"Running async process: {filename} {args}");

      // setup output handling
      if (!process.StartInfo.UseShellExecute &&
          process.StartInfo.RedirectStandardOutput &&
          process.StartInfo.RedirectStandardError)
      {
        process.OutputDataReceived += outputReceivedHandler;
        process.ErrorDataReceived += errorReceivedHandler;
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
      }
      else
      {
        process.Start();
      }

      // setup external cancellation
      var _ = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception ex)
        {
          Logger.Error($"Failed to kill process | {ex}");
        }
      });
      
      // wait for exit
      await Task.Run(() => process.WaitForExit(), token);
      if (process.ExitCode > 0)
        Logger.Error($"Process exited with code {process.ExitCode}");

      return new ProcessResult(process.ExitCode);
    }


    /// <summary>
    /// Runs a process, redirecting the standard output and error to the logger
    /// </summary>
    public static ProcessResult RunProcess(
      string filename,
      string args,
      CancellationToken token,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      var process = PrepareProcess(filename, args, processConfigurator);
      Logger.Info($"Running process: {filename} {args}");

      var stderr = string.Empty;
      var stdout = string.Empty;
      var info = process.StartInfo;
      var isRedirected =
        !info.UseShellExecute &&
        info.RedirectStandardOutput &&
        info.RedirectStandardError;

      // capture cancellation
      var _ = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception)
        {
          // ignore kill failures
          return;
        }
      });

      // to prevent deadlocks, never read output asynchronously, but if both
      // other options are not avaiable read output synchrounously.
      if (isRedirected)
      {
        process.ErrorDataReceived += (sender, e) => stderr += e.Data + Environment.NewLine;
        process.Start();
        process.BeginErrorReadLine();
        stdout = process.StandardOutput.ReadToEnd();
      }
      else
      {
        process.Start();
      }
      process.WaitForExit();
      if (process.ExitCode > 0)
        Logger.Error($"Process exited with code {process.ExitCode}");
      return new ProcessResult(process.ExitCode, stdout, stderr);
    }

    /// <summary>
    /// Runs a process
    /// </summary>
    public static ProcessResult RunProcess(
      string filename,
      string args,
      CancellationToken token,
      DataReceivedEventHandler outputReceivedHandler,
      DataReceivedEventHandler errorReceivedHandler,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      // prepare the process
      var process = PrepareProcess(filename, args, processConfigurator);
      Logger.Info($"Running process: {filename} {args}");

      // setup external cancellation
      var _ = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception)
        {
          // ignore kill failures
          return;
        }
      });

      // setup output handling
      process.OutputDataReceived += outputReceivedHandler;
      process.ErrorDataReceived += errorReceivedHandler;
      process.Start();
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();

      // wait for exit
      process.WaitForExit();
      if (process.ExitCode > 0)
        Logger.Error($"Process exited with code {process.ExitCode}");
      return new ProcessResult(process.ExitCode);
    }

    /// <summary>
    /// Runs a process
    /// </summary>
    public static ProcessResult RunProcess(
      string filename,
      string args,
      CancellationToken token,
      Action<string> outputLineReceivedHandler,
      DataReceivedEventHandler errorReceivedHandler,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      // prepare the process
      var process = PrepareProcess(filename, args, processConfigurator);
      Logger.Info($"Running process: {filename} {args}");

      // setup external cancellation
      var _ = token.Register(() =>
      {
        try
        {
          if (!process.HasExited)
            process.Kill();
        }
        catch (Exception)
        {
          // ignore kill failures
          return;
        }
      });

      // setup output handling
      process.ErrorDataReceived += errorReceivedHandler;
      // this is a hack...
      process.Start();
      process.BeginErrorReadLine();
      using (var reader = process.StandardOutput)
      {
        string line;
        while ((line = reader.ReadLine()) != null)
          outputLineReceivedHandler(line);
      }

      // wait for exit
      process.WaitForExit();
      if (process.ExitCode > 0)
        Logger.Error($"Process exited with code {process.ExitCode}");
      return new ProcessResult(process.ExitCode);
    }

    /// <summary>
    /// Runs a process, redirecting the standard output and error to the logger
    /// </summary>
    public static Process RunBackgroundProcess(
      string filename,
      string args,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      return RunBackgroundProcess(
        filename, args,
        // std out
        (s, e) =>
        {
          if (string.IsNullOrWhiteSpace(e.Data))
            return;
          Logger.Info(e.Data); 
        },
        // std error
        (s, e) =>
        {
          if (string.IsNullOrWhiteSpace(e.Data))
            return;
          Logger.Error(e.Data);
        },
        processConfigurator);
    }

    /// <summary>
    /// Runs a process in the background
    /// </summary>
    public static Process RunBackgroundProcess(
      string filename,
      string args,
      DataReceivedEventHandler outputReceivedHandler,
      DataReceivedEventHandler errorReceivedHandler,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      var process = PrepareProcess(filename, args, processConfigurator);
      Logger.Info($"Running background process: {filename} {args}");
      // setup output handling
      if (!process.StartInfo.UseShellExecute &&
          process.StartInfo.RedirectStandardOutput &&
          process.StartInfo.RedirectStandardError)
      {
        process.OutputDataReceived += outputReceivedHandler;
        process.ErrorDataReceived += errorReceivedHandler;
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
      }
      else
      {
        process.Start();
      }
      return process;
    }

    private static Process PrepareProcess(
      string filename,
      string args,
      Action<ProcessStartInfo> processConfigurator = null)
    {
      var startInfo = new ProcessStartInfo
      {
        FileName = filename,
        Arguments = args,
        CreateNoWindow = true,
        WindowStyle = ProcessWindowStyle.Hidden,
        UseShellExecute = false,
        RedirectStandardInput = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
      };
      processConfigurator?.Invoke(startInfo);
      return new Process { StartInfo = startInfo };
    }

    /// <summary>
    /// Gets a value indicating whether or not the system can access internet URIs.
    /// </summary>
    public static bool CanAccessInternet =>
      !IsInternetBlocked() &&
      Platforms.All(p => p.Options.CanAccessInternet);

    /// <summary>
    /// Indicate whether or not the host machine has internet connectivity.
    /// </summary>
    public static bool IsWebConnected(string url = null)
    {
      try
      {
        var request = (HttpWebRequest)WebRequest.Create(url ?? WebProbeUrl);
        request.KeepAlive = false;
        request.Timeout = 1000;
        using (var response = (HttpWebResponse)request.GetResponse())
        {
          if (response.StatusCode == HttpStatusCode.OK)
            return true;
          return false;
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Indicate whether or not the host machine has internet connectivity.
    /// </summary>
    public static async Task<bool> IsWebConnectedAsync(string url = null)
    {
      try
      {
        var request = (HttpWebRequest)WebRequest.Create(url ?? WebProbeUrl);
        request.KeepAlive = false;
        request.Timeout = 1000;
        using (var response = (HttpWebResponse)await request.GetResponseAsync())
        {
          if (response.StatusCode == HttpStatusCode.OK)
            return true;
          return false;
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Gets the address probed for connectivity (RHINOCODE_WEB_PROBE_URL, or the default).
    /// </summary>
    private static string WebProbeUrl =>
      Environment.GetEnvironmentVariable(RHINOCODE_WEB_PROBE_URL_ENV_VAR) is string url && !string.IsNullOrWhiteSpace(url)
        ? url : "https://www.google.com";

    private static bool IsInternetBlocked()
    {
      return !string.IsNullOrWhiteSpace(
        Environment.GetEnvironmentVariable(RHINOCODE_BLOCK_INTERNET_ENV_VAR));
    }

    #region new code api

    /// <summary>
    /// Creates a new instance of <see cref="Code"/> from the provided
    /// <see cref="ICode"/> object. 
    /// </summary>
    public static Code CreateCode(ICode code)
    {
      var language = Languages.QueryLatest(code);
      if (language is null)
        return null;
      return language.CreateCode(code);
    }

    /// <summary>
    /// Creates a new instance of <see cref="Code"/> from the code entry,
    /// referenced by the given <see cref="Storage"/>.
    /// </summary>
    public static Code CreateCode(IStorage storage) =>
      new StorageEntry(storage.Uri).CreateCode();

    /// <summary>
    /// Creates a new instance of <see cref="Code"/> from the code entry,
    /// referenced by the given <see cref="Uri"/>.
    /// </summary>
    public static Code CreateCode(Uri uri) =>
      new StorageEntry(uri).CreateCode();

    /// <summary>
    /// Creates a new instance of <see cref="Code"/> from the given source
    /// code string.
    /// </summary>
    public static Code CreateCode(string text) =>
      new SourceCode(text).CreateCode();

    /// <summary>
    /// Attempts to create code and capture any errors.
    /// </summary>
    public static bool TryCreateCode(ICode icode, out Code code)
    {
      try
      {
        code = CreateCode(icode);
        return code is not null;
      }
      catch
      {
        code = null;
        return false;
      }
    }

    /// <summary>
    /// Attempts to create code and capture any errors.
    /// </summary>
    public static bool TryCreateCode(IStorage storage, out Code code)
    {
      try
      {
        code = CreateCode(storage);
        return true;
      }
      catch
      {
        code = null;
        return false;
      }
    }

    /// <summary>
    /// Attempts to create code and capture any errors.
    /// </summary>
    public static bool TryCreateCode(Uri uri, out Code code)
    {
      try
      {
        code = CreateCode(uri);
        return true;
      }
      catch
      {
        code = null;
        return false;
      }
    }

    /// <summary>
    /// Attempts to create code and capture any errors.
    /// </summary>
    public static bool TryCreateCode(string text, out Code code)
    {
      try
      {
        code = CreateCode(text);
        return true;
      }
      catch
      {
        code = null;
        return false;
      }
    }
    
    /// <summary>
    /// Restores package dependencies for the given code snippet.
    /// </summary>
    public static bool TryRestorePackages(Code code, IProgress<ProgressReport> progress = null)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      try
      {
        code.RestorePackages(progress);
        return true;
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Restores package dependencies for the given code.
    /// </summary>
    public static bool TryRestorePackages(ICode icode, IProgress<ProgressReport> progress = null)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      try
      {
        var code = icode.CreateCode();
        code.RestorePackages(progress);
        return true;
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Restores package dependencies for the code, referenced by the given
    /// storage object.
    /// </summary>
    public static bool TryRestorePackages(IStorage storage, IProgress<ProgressReport> progress = null)
    {
      if (storage is null)
        throw new ArgumentNullException(nameof(storage));
      return TryRestorePackages(new StorageEntry(storage.Uri), progress);
    }

    /// <summary>
    /// Restores package dependencies for the code, referenced by the given
    /// URI.
    /// </summary>
    public static bool TryRestorePackages(Uri uri, IProgress<ProgressReport> progress = null)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return TryRestorePackages(new StorageEntry(uri), progress);
    }

    /// <summary>
    /// Restores package dependencies for the given code text.
    /// </summary>
    public static bool TryRestorePackages(string text, IProgress<ProgressReport> progress = null)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return TryRestorePackages(new SourceCode(text), progress);
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static Code RunScript(Code code, RunContext context)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      code.Run(context);
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static Code RunScript(ICode icode, RunContext context)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      code.Run(context);
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Code RunScript(IStorage storage, RunContext context)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScript(new StorageEntry(storage.Uri), context);
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Code RunScript(Uri uri, RunContext context)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScript(new StorageEntry(uri), context);
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Code RunScript(string text, RunContext context)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScript(new SourceCode(text), context);
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static Code RunScript(Code code)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      code.Run();
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static Code RunScript(ICode icode)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      code.Run();
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Code RunScript(IStorage storage)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScript(new StorageEntry(storage.Uri));
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Code RunScript(Uri uri)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScript(new StorageEntry(uri));
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Code RunScript(string text)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScript(new SourceCode(text));
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsync(Code code, RunContext context)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      await code.RunAsync(context);
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsync(ICode icode, RunContext context)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      await code.RunAsync(context);
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Task<Code> RunScriptAsync(IStorage storage, RunContext context)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScriptAsync(new StorageEntry(storage.Uri), context);
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Task<Code> RunScriptAsync(Uri uri, RunContext context)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScriptAsync(new StorageEntry(uri), context);
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Task<Code> RunScriptAsync(string text, RunContext context)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScriptAsync(new SourceCode(text), context);
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsync(Code code)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      await code.RunAsync();
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsync(ICode icode)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      await code.RunAsync();
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Task<Code> RunScriptAsync(IStorage storage)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScriptAsync(new StorageEntry(storage.Uri));
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Task<Code> RunScriptAsync(Uri uri)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScriptAsync(new StorageEntry(uri));
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Task<Code> RunScriptAsync(string text)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScriptAsync(new SourceCode(text));
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsyncMaybe(Code code, RunContext context)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      if (code.Text.GetExecSpecs().GetAsyncOrDefault())
      {
        await code.RunAsync(context);
        return code;
      }
      code.Run(context);
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsyncMaybe(ICode icode, RunContext context)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      if (code.Text.GetExecSpecs().GetAsyncOrDefault())
      {
        await code.RunAsync(context);
        return code;
      }
      code.Run(context);
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(IStorage storage, RunContext context)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScriptAsyncMaybe(new StorageEntry(storage.Uri), context);
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(Uri uri, RunContext context)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScriptAsyncMaybe(new StorageEntry(uri), context);
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(string text, RunContext context)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScriptAsyncMaybe(new SourceCode(text), context);
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsyncMaybe(Code code)
    {
      if (code is null)
        throw new ArgumentNullException(nameof(code));
      if (code.Text.GetExecSpecs().GetAsyncOrDefault())
      {
        await code.RunAsync();
        return code;
      }
      code.Run();
      return code;
    }

    /// <summary>
    /// Runs the given code.
    /// </summary>
    public static async Task<Code> RunScriptAsyncMaybe(ICode icode)
    {
      if (icode is null)
        throw new ArgumentNullException(nameof(icode));
      var code = icode.CreateCode();
      if (code.Text.GetExecSpecs().GetAsyncOrDefault())
      {
        await code.RunAsync();
        return code;
      }
      code.Run();
      return code;
    }

    /// <summary>
    /// Runs the code entry, referenced by the given storage object.
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(IStorage storage)
    {
      if(storage is null)
        throw new ArgumentNullException(nameof(storage));
      return RunScriptAsyncMaybe(new StorageEntry(storage.Uri));
    }

    /// <summary>
    /// Runs the code entry, referenced by the given URI
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(Uri uri)
    {
      if (uri is null)
        throw new ArgumentNullException(nameof(uri));
      return RunScriptAsyncMaybe(new StorageEntry(uri));
    }

    /// <summary>
    /// Runs the given code text.
    /// </summary>
    public static Task<Code> RunScriptAsyncMaybe(string text)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentNullException(nameof(text));
      return RunScriptAsyncMaybe(new SourceCode(text));
    }

    #endregion
  }
}
