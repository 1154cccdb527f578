/*
 * File-backed cache for one protobuf message type at a fixed path. Reads return null when the file
 * is missing or unreadable, writes go through a temporary file, and delete removes the file.
 * Reads, writes and deletes on the same instance are serialized by one lock; separate instances on
 * the same path do not share it.
 */
using System;
using System.IO;

namespace Belsavel.Core.Protobuf
{
    public class ProtobufCache<T> where T : ProtobufMessage
    {
        private readonly string _path;
        private readonly object _fileLock = new object();

        public ProtobufCache(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Checks the file outside the lock, so the answer can change before a following read.
        /// </summary>
        public bool CacheExists()
        {
            return File.Exists(_path);
        }

        public T ReadFromCache()
        {
            lock (_fileLock)
            {
                if (!File.Exists(_path))
                {
                    return null;
                }

                try
                {
                    return ProtobufMessage.Deserialize<T>(File.ReadAllBytes(_path));
                }
                catch (Exception)
                {
                    // A corrupt or unreadable file is reported as null, the same as a missing one.
                    return null;
                }
            }
        }

        public void WriteToCache(T message)
        {
            // A null message leaves any existing cache untouched.
            if (message == null)
            {
                return;
            }

            lock (_fileLock)
            {
                // The full payload is written to "<path>.tmp" first, so a failed serialize or
                // write never truncates the existing cache.
                string tempPath = _path + ".tmp";
                try
                {
                    File.WriteAllBytes(tempPath, message.Serialize());
                    if (File.Exists(_path))
                    {
                        // File.Move does not overwrite, so the old file must be removed before the
                        // rename.
                        File.Delete(_path);
                    }
                    File.Move(tempPath, _path);
                }
                catch (Exception e)
                {
                    // Any failure surfaces as ProtobufCacheException with the original as inner
                    // exception.
                    throw new ProtobufCacheException("Could not write cache " + _path, e);
                }
            }
        }

        public void DeleteCache()
        {
            lock (_fileLock)
            {
                if (File.Exists(_path))
                {
                    File.Delete(_path);
                }
            }
        }
    }

    public class ProtobufCacheException : Exception
    {
        public ProtobufCacheException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
