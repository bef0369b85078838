// A plain stand-in for the host's application root, its message window and the tool helpers, not
// the host itself.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Messages.Definitions.Interfaces;

namespace torneTec.EIF.Messages.Definitions {
	public enum MessageType {
		Error
	}
}

namespace torneTec.EIF.Messages.Definitions.Interfaces {
	public interface IFMessages {
		void AddMessage(MessageType type, string source, object context, string text);
	}
}

namespace torneTec.EIF {
	/// <summary>The application root, with the messages of its message window.</summary>
	public class ApplRoot : IFMessages {
		public List<string> Messages { get; } = new List<string>();

		public void AddMessage(MessageType type, string source, object context, string text) {
			Messages.Add(type + " " + source + ": " + text);
		}
	}
}

namespace torneTec.EIF.Tools {
	public static class ObjectExtensions {
		/// <summary>The objects made by CreateObject, one a class name, as running applications are.</summary>
		private static readonly Dictionary<string, object> running = new Dictionary<string, object>();

		extension(object) {
			/// <summary>The one instance of the class with that full name.</summary>
			public static T CreateObject<T>(string progId) {
				if (!running.TryGetValue(progId, out object instance)) {
					Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(progId)).First(t => t != null);
					running[progId] = instance = Activator.CreateInstance(type);
				}
				return (T)instance;
			}

			public static T GetInterface<T>(object obj) {
				return (T)obj;
			}
		}
	}
}

namespace torneTec.EIF.Tools.Occurrence {
	public static class OccurrenceParser {
		public enum ErrorTypes {
			NoError,
			MemoryOutOfRange
		}

		/// <summary>The error of the last occurrence parse; the stand-in sets none itself.</summary>
		public static ErrorTypes OccErrorType;
	}
}
