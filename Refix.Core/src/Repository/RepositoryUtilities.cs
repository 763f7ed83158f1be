/*
 * Unpacks a component zip into its directory and reconciles its version metadata. MergeZipFile
 * first checks that every entry resolves inside the target, then extracts, deletes the zip and
 * merges. The merge folds "_versions.xml", which arrives with the archive, into "versions.xml" and
 * saves the result through LocalRepository. In the Download direction, revision numbers decide
 * whether the local version file is backed up first.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace Refix.Core.Repository
{
    public static class RepositoryUtilities
    {
        /// <summary>
        /// The order matters. All entries are checked before anything is extracted, and the merge
        /// runs after extraction because it reads "_versions.xml" from the unpacked files.
        /// </summary>
        public static void MergeZipFile(string baseDirectory, string targetDirectory, string zipFileName, MergeDirection direction)
        {
            //Unpack the zip file
            EnsureEntriesWithinDirectory(zipFileName, targetDirectory);
            var fastZip = new FastZip();
            fastZip.ExtractZip(zipFileName, targetDirectory, "");

            //Delete the zip file
            File.Delete(zipFileName);

            //Handle versions file
            MergeVersionFiles(baseDirectory, targetDirectory, direction);            
        }

        /// <summary>
        /// Example: target "C:\repo\Foo" and entry "../x.dll" resolve to "C:\repo\x.dll". That path
        /// does not start with "C:\repo\Foo\", so the whole zip is rejected. The trailing separator
        /// stops a sibling such as "C:\repo\Foo2" from passing the prefix test.
        /// </summary>
        private static void EnsureEntriesWithinDirectory(string zipFileName, string targetDirectory)
        {
            var basePath = Path.GetFullPath(targetDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            using (var zipFile = new ZipFile(zipFileName))
            {
                foreach (ZipEntry entry in zipFile)
                {
                    // Leading slashes are trimmed so Path.Combine doesn't treat the entry as a
                    // rooted path and discard basePath.
                    var entryName = entry.Name.TrimStart('/', '\\');
                    var entryPath = Path.GetFullPath(Path.Combine(basePath, entryName));
                    if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        throw new ZipException("Zip entry '" + entry.Name + "' lies outside the target directory.");
                }
            }
        }

        private static void MergeVersionFiles(string baseDirectory, string targetDirectory, MergeDirection direction)
        {
            var localVersionFile = Path.Combine(targetDirectory, "versions.xml");
            var remoteVersionFile = Path.Combine(targetDirectory, "_versions.xml");

            // Without a remote version file there is nothing to merge, and "versions.xml" is left
            // as extracted.
            if (!File.Exists(remoteVersionFile)) return;

            //Read the files
            var serializer = new XmlSerializer(typeof (Component));
            var localRepository = new LocalRepository(baseDirectory);

            // On a first download the remote file simply becomes "versions.xml". RemoteRevision is
            // set to LocalRevision so the next merge sees no local changes.
            if (!File.Exists(localVersionFile))
            {
                //There is only one version file, just rename it to the required filename and save it.
                File.Move(remoteVersionFile, localVersionFile);
                Component component;
                using (var stream = File.OpenText(localVersionFile))
                        component = (Component)serializer.Deserialize(stream);

                //Ensure backed-up versions aren't considered and version is in sync
                component.RemoteRevision = component.LocalRevision;
                localRepository.PutComponent(component, false);
            }
            else
            {
                //Read both files
                Component localVersionComponent;
                using (var stream = File.OpenText(localVersionFile))
                    localVersionComponent = (Component)serializer.Deserialize(stream);

                Component remoteVersionComponent;
                using (var stream = File.OpenText(remoteVersionFile))
                    remoteVersionComponent = (Component)serializer.Deserialize(stream);

                //Merge files
                bool needsBackup = false;

                // Remote versions missing locally are appended. For versions both sides have,
                // remote alternatives are added by Number if absent, and ReplaceWithVersion is
                // overwritten only when the remote value is non-empty. Local-only versions are
                // kept. SingleOrDefault throws if the local file lists a number twice.
                foreach (var remoteVersion in remoteVersionComponent.Versions)
                {
                    var localVersion = localVersionComponent.Versions.SingleOrDefault(v => v.Number == remoteVersion.Number);

                    if (localVersion == null)
                    {
                        localVersionComponent.Versions.Add(remoteVersion);
                    }
                    else
                    {
                        foreach (var remoteAlternative in remoteVersion.AlternativeVersions)
                        {
                            if (localVersion.AlternativeVersions.All(a => a.Number != remoteAlternative.Number))
                                localVersion.AlternativeVersions.Add(remoteAlternative);
                        }

                        if (!string.IsNullOrEmpty(remoteVersion.ReplaceWithVersion))
                            localVersion.ReplaceWithVersion = remoteVersion.ReplaceWithVersion;
                    }
                }

				// A differing LocalRevision and RemoteRevision means the local file changed since
				// its last sync. Example: local 5/4 and remote revision 7. The file is backed up,
				// RemoteRevision becomes 7 and LocalRevision stays 5. Without a difference, both
				// become 7.
				if (direction == MergeDirection.Download) 
				{
					if (!needsBackup)
						needsBackup = localVersionComponent.LocalRevision != localVersionComponent.RemoteRevision;

					if (needsBackup)
					{
						using (OutputWriter.Highlight(ConsoleColor.Yellow))
							OutputWriter.WriteLine(OutputVerbosity.Quiet, Properties.ResourceDispenser.GetString("MERGE_CONFLICTING_VERSION_BACKED_UP"), localVersionComponent.Name);
						localRepository.BackupVersionFile(localVersionComponent);
					}
		
					localVersionComponent.RemoteRevision = remoteVersionComponent.LocalRevision;
					
					if (!needsBackup)
						localVersionComponent.LocalRevision = remoteVersionComponent.LocalRevision;
					
					localRepository.PutComponent(localVersionComponent, needsBackup);
				}
				else
				{
					// In the other direction the merged component is always saved with true as the
					// second argument.
					localRepository.PutComponent(localVersionComponent, true);
				}
						
                // Only this branch still has "_versions.xml" to delete, because the first-download
                // branch moved it.
                File.Delete(remoteVersionFile);
            }
        }
    }
    
}
