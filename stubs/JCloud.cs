// Stand-in for the JCloud plug-in: the iCloud container's documents are files in the online folder's
// icloud/. Each operation has finished when it is returned.
using System.IO;
using UnityEngine;

public enum JCloudDocumentError { PluginError, InvalidArguments, NativeError, DocumentNotFound, DownloadTimeout }

public class JCloudDocumentOperation {
	public bool finished = true;
	public float progress = 100f;
	public JCloudDocumentError? error;
	public object result;
}

public static class JCloudDocument {
	public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes) {
		string folder = EngineHost.Online("icloud");
		if(folder == null) {
			return new JCloudDocumentOperation { error = JCloudDocumentError.NativeError };
		}
		File.WriteAllBytes(Path.Combine(folder, path), bytes);
		return new JCloudDocumentOperation { result = true };
	}

	public static JCloudDocumentOperation FileReadAllBytes(string path) {
		string folder = EngineHost.Online("icloud");
		if(folder == null) {
			return new JCloudDocumentOperation { error = JCloudDocumentError.NativeError };
		}
		string file = Path.Combine(folder, path);
		if(!File.Exists(file)) {
			return new JCloudDocumentOperation { error = JCloudDocumentError.DocumentNotFound };
		}
		return new JCloudDocumentOperation { result = File.ReadAllBytes(file) };
	}
}
