/*
 * Contract for a local store of components keyed by assembly name, each holding versions. Callers
 * can look up components and versions, fetch a version's zip bytes, register or store assemblies
 * for a CLR version, record external references, save files into a folder, remove versions, upload
 * to a remote repository, and read local and remote revision numbers. Several lookups have
 * overloads that also take a download flag.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Refix.Core.Repository
{
    public interface ILocalRepository
    {
        string BaseDirectory { get; }
        bool Contains(string assemblyName);
        string GetAssemblyVersionFolder(Assembly assembly);
        Component GetComponent(string assemblyName);
        Component GetComponent(string assemblyName, bool download);
        byte[] GetComponentVersionZipFile(string assemblyName, string version);
        ComponentVersion GetComponentVersion(string assemblyName, string version);
        ComponentVersion GetComponentVersion(string assemblyName, string version, bool download);
        bool UploadToRemoteRepository(string assemblyName, string version);
        int SaveFiles(IEnumerable<Reference> assemblyBindingRedirects, string assemblyName, string version, string clrVersion, string folder);
        void PutComponent(Component component, bool incrementLocalRevision);
        void BackupVersionFile(Component component);
        void PutComponent(Component component);
        void RemoveAssembly(Component component, string version);
        void PutExternalReferences(Assembly assembly, string clrVersion, IEnumerable<string> externals);
        bool RegisterAssembly(Assembly assembly, string clrVersion);
        void PutAssembly(Assembly assembly, string clrVersion);
        int GetComponentLocalRevision(string assemblyName);
        int GetComponentRemoteRevision(string assemblyName);
    }
}
