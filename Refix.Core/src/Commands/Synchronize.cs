/*
 * Synchronizes each assembly named on the command line with the remote repository, one name at a
 * time. If the remote revision is ahead of the local record, every version is downloaded. If the
 * local and remote revisions then differ, the component is uploaded. A failure on one name marks
 * the whole run as failed, but the remaining names are still processed.
 */
using Refix.Core.Properties;
using Refix.Core.Repository;

namespace Refix.Core.Commands
{
    /// <summary>
    /// Brings each named component in line with the remote repository: a newer remote revision is
    /// downloaded, then local changes are uploaded.
    /// </summary>
    public class Synchronize : Command
    {
        protected override string HelpText
        {
            get
            {
                return ResourceDispenser.GetString("SYNCHRONIZE_HELP");
            }
        }

        public override bool Validate()
        {
            if (!base.Validate()) return false;

            if (Options.Arguments.Count < 1)
            {
                OutputWriter.WriteLine(OutputVerbosity.Quiet, ResourceDispenser.GetString("WRONG_NUMBER_OF_ARGUMENTS"));
                ShowHelp();
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            var localRepository = GetLocalRepository();
            var success = true;

            foreach (var assemblyName in Options.Arguments)
            {
                var remoteRevision = localRepository.GetComponentRemoteRevision(assemblyName);
                // A negative revision means no remote revision was obtained, so this name is
                // skipped.
                if (remoteRevision < 0)
                {
                    success = false;
                    continue;
                }

                var component = localRepository.GetComponent(assemblyName, false);
                // A component not yet held locally counts as revision 0, so any positive remote
                // revision downloads it.
                if (remoteRevision > (component == null ? 0 : component.RemoteRevision))
                {
                    new RemoteRepository(Configuration.RemoteRepository, localRepository.BaseDirectory)
                        .DownloadAllVersions(assemblyName, string.Format(ResourceDispenser.GetString("DOWNLOADED_COMPONENT"), assemblyName));
                    // Read again so the check below sees the revisions the download recorded.
                    component = localRepository.GetComponent(assemblyName, false);
                }

                if (component != null && component.LocalRevision != component.RemoteRevision)
                {
                    // &= keeps any earlier failure.
                    success &= localRepository.UploadToRemoteRepository(assemblyName, null);
                }
                else
                {
                    OutputWriter.WriteLine(ResourceDispenser.GetString("SYNCHRONIZE_UP_TO_DATE"), assemblyName);
                }
            }

            return success;
        }
    }
}
