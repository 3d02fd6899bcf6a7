/*
 * Holds a file in the stage directory and a snapshot of its last loaded or stored contents. The
 * parameterless constructor asks RhinoCode.Stage for a new file and loads it, while the path and
 * URI constructors require an existing file-scheme path and throw otherwise. Load and Store both
 * replace LastState, tagging it with the event that produced it. Equality and hashing use the URI
 * only; contents are compared only when asked for explicitly.
 */
using System;
using System.IO;

namespace Rhino.Runtime.Code.Storage
{
    public sealed class StageStorage : IEquatable<StageStorage>
    {
        public StorageState LastState { get; private set; }
        public Uri Uri { get; private set; }
        /// <summary>
        /// Read once, when the type is first used, so later changes to the stage directory are not
        /// reflected.
        /// </summary>
        public static string StageDirectory { get; } = RhinoCode.Stage.Directory;

        private readonly string _filePath = string.Empty;
        public StageStorage()
        {
            // Load runs right away, so LastState is set even for a new stage file; it is an Init
            // state if the file does not exist yet.
            _filePath = RhinoCode.Stage.New();
            Uri = CreateUri(_filePath);
            Load();
        }
        public StageStorage(Uri uri) : this(uri.ToPath())
        {
        }
        public StageStorage(string filePath)
        {
            _filePath = filePath;
            var uri = CreateUri(_filePath);
            // A null URI means the path could not be turned into a file URI.
            if (uri != null)
            {
                if (!uri.IsFile)
                {
                    throw new Exception($"\"{_filePath}\" is not a stage file path");
                }

                // Unlike the parameterless constructor, an existing path must already be on disk.
                if (File.Exists(_filePath))
                {
                    Uri = uri;
                    Load();
                }
                else
                {
                    throw new Exception($"\"{_filePath}\" does not exist");
                }
            }
            else
            {
                throw new Exception($"\"{_filePath}\" is not a valid file uri");
            }
        }

        public StorageState Load()
        {
            if (File.Exists(_filePath))
            {
                // Reads the whole file each time and tags the snapshot as a Load.
                LastState = new StorageState(Uri, new StorageData(File.ReadAllBytes(_filePath)), StorageEvent.Load);
            }
            else
            {
                // A missing file gives an initial state for the URI instead of an exception.
                LastState = StorageState.Init(Uri);
            }
            return LastState;
        }

        public void Store(StorageData data)
        {
            // LastState changes only after the write returns, so a failed write leaves the
            // previous snapshot.
            _filePath.WriteFile(data.Bytes);
            LastState = new StorageState(Uri, data, StorageEvent.Store);
        }

        public DateTime GetLastWrite()
        {
            if (File.Exists(_filePath))
            {
                return File.GetLastWriteTime(_filePath).ToUniversalTime();
            }

            throw new StorageException($"File does not exist at {_filePath}");
        }

        public static bool IsValidUri(string value)
        {
            return value.IsValidUri(Uri.UriSchemeFile);
        }
        private Uri CreateUri(string value)
        {
            return value.ToUri(Uri.UriSchemeFile);
        }


        public static bool operator !=(StageStorage left, StageStorage right)
        {
            return !(left == right);
        }
        public static bool operator ==(StageStorage left, StageStorage right)
        {
            // Both null compares equal; a null left operand equals only a null right one.
            return (left is not null) ? (left.Equals(right)) : (right is null);
        }

        public bool Equals(StageStorage other, StorageComparison comparisonType)
        {
            if (other is not null)
            {
                switch (comparisonType)
                {
                case StorageComparison.Uri:
                    return Uri.Equals(other.Uri);
                case StorageComparison.UriAndContents:
                    // Reloads the other storage from disk, which replaces its LastState, and
                    // compares it with this instance's cached snapshot without rereading this
                    // file.
                    return Uri.Equals(other.Uri) && LastState.Data == other.Load().Data;
                default:
                    return false;
                }
            }

            return false;
        }
        public bool Equals(StageStorage other)
        {
            // The default equality is URI only, which matches GetHashCode.
            return Equals(other, StorageComparison.Uri);
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as StageStorage);
        }
        public override int GetHashCode()
        {
            return Uri.GetHashCode();
        }
    }
}
