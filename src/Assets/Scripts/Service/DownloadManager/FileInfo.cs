/*
 * Describes one downloadable file: its name, source URI, local path, state, server and client
 * timestamps and client size. The type is a struct, so each Set or Change method copies the
 * current value, changes one field and returns the copy, leaving the original as it was. Callers
 * must keep the returned value, and calls chain, as in
 * info.SetState(FileStateEnum.Queued).SetLocalPath(path).
 */
using System;

namespace QuameVio.ServerService
{
    public struct FileInfo
    {
        public string Filename { get; private set; }
        public string DownloadUri { get; private set; }
        public string LocalPath { get; private set; }
        public FileStateEnum FileState { get; private set; }
        public DateTimeOffset LastModifiedOnServer { get; private set; }
        public DateTimeOffset LastModifiedOnClient { get; private set; }
        public long FileSizeOnClient { get; private set; }

        /// <summary>
        /// Builds an entry known only by name and state: URI and path null, both timestamps
        /// default, client size -1.
        /// </summary>
        public FileInfo(string filename, FileStateEnum state) : this(filename, null, null, state, default(DateTimeOffset), default(DateTimeOffset), -1, -1)
        {
        }

        public FileInfo(string filename, string downloadUri, string localPath, FileStateEnum state,
            DateTimeOffset lastModifiedOnServer, DateTimeOffset lastModifiedOnClient, long fileSizeOnServer, long fileSizeOnClient)
        {
            Filename = filename;
            DownloadUri = downloadUri;
            LocalPath = localPath;
            FileState = state;
            LastModifiedOnServer = lastModifiedOnServer;
            LastModifiedOnClient = lastModifiedOnClient;
            FileSizeOnClient = fileSizeOnClient;
        }

        public FileInfo SetDownloadUri(string uri)
        {
            // Assigning this copies the whole struct, and the private setters can be used on the
            // copy because it is the same type.
            FileInfo copy = this;
            copy.DownloadUri = uri;
            return copy;
        }

        public FileInfo SetServerModifiedTimestamp(DateTimeOffset timestamp)
        {
            FileInfo copy = this;
            copy.LastModifiedOnServer = timestamp;
            return copy;
        }

        public FileInfo SetClientModified(DateTimeOffset timestamp)
        {
            FileInfo copy = this;
            copy.LastModifiedOnClient = timestamp;
            return copy;
        }

        public FileInfo SetState(FileStateEnum state)
        {
            FileInfo copy = this;
            copy.FileState = state;
            return copy;
        }

        public FileInfo SetLocalPath(string localPath)
        {
            FileInfo copy = this;
            copy.LocalPath = localPath;
            return copy;
        }

        public FileInfo ChangeClientFileSize(long size)
        {
            FileInfo copy = this;
            copy.FileSizeOnClient = size;
            return copy;
        }
    }
}
