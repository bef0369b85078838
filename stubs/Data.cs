// A plain stand-in for the host's data kernel, not the host itself: the access, the handle
// container, the results and the accessor interfaces that the plug-in calls.
using System;
using System.Collections.Generic;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data.Management;

namespace TorneTec.Hbc.Data {
	/// <summary>One access serves as the data kernel and as the data management.</summary>
	public class Access {
		public Access() {
			DataAspect = new DataAspect(this);
		}

		public DataAspect DataAspect { get; }
	}

	/// <summary>Entries under a type or a name; adding under a key replaces what it held.</summary>
	public class Container {
		private readonly string name, description;
		private readonly Dictionary<object, object> entries = new Dictionary<object, object>();

		public Container(string name, string description) {
			this.name = name;
			this.description = description;
		}

		public void Add(Type type, object value) { entries[type] = value; }
		public void Add(string name, Type type, object value) { entries[name] = value; }
		public void Add(string name, object value) { entries[name] = value; }
		public void Remove(string name) { entries.Remove(name); }

		/// <summary>The entry added under the type T.</summary>
		public T Get<T>() { return Find<T>(typeof(T)); }

		/// <summary>The entry added under the name, or the default of T when there is none.</summary>
		public T Get<T>(string name) { return Find<T>(name); }

		public Container Clone() {
			Container clone = new Container(name, description);
			foreach (KeyValuePair<object, object> entry in entries) {
				clone.entries[entry.Key] = entry.Value;
			}
			return clone;
		}

		private T Find<T>(object key) {
			return entries.TryGetValue(key, out object value) ? (T)value : default(T);
		}
	}

	public interface IResult {
		bool Succeeded { get; }
	}

	public class Result : IResult {
		public static readonly Result Success = new Result(true);
		public static readonly Result Error = new Result(false);

		public Result(bool succeeded) : this(succeeded, null) { }

		public Result(bool succeeded, string message) {
			Succeeded = succeeded;
			Message = message;
		}

		public bool Succeeded { get; }
		public string Message { get; private set; }

		public void SetMessageInformation(string message, string details) {
			Message = string.IsNullOrEmpty(details) ? message : message + " " + details;
		}
	}

	public interface IDataAccessor<T> {
		T GetValue(IObjectBase obj);
		void SetValue(IObjectBase obj, T value);
	}

	public interface IGenerator<T> {
		T Generate(params object[] args);
	}

	public interface IRelationAccessor {
		IEnumerable<IObjectBase> TopNodes { get; }
		IEnumerable<IObjectBase> Children(IObjectBase t);
		IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower);
		IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower);
		IResult CanRemove(IEnumerable<IObjectBase> eN, IObjectBase parent);
		IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent);
	}

	/// <summary>The one-object forms of the relation calls.</summary>
	public static class RelationAccessorExtensions {
		public static IResult Add(this IRelationAccessor relation, IObjectBase obj, IObjectBase parent, IObjectBase follower) {
			return relation.Add(new[] { obj }, parent, follower);
		}

		public static IResult Add(this IRelationAccessor relation, IObjectBase child, IObjectBase parent) {
			return relation.Add(new[] { child }, parent, null);
		}

		public static IResult CanAdd(this IRelationAccessor relation, IObjectBase obj, IObjectBase parent, IObjectBase follower) {
			return relation.CanAdd(new[] { obj }, parent, follower);
		}

		public static IResult Remove(this IRelationAccessor relation, IObjectBase obj, IObjectBase parent) {
			return relation.Remove(new[] { obj }, parent);
		}
	}
}
