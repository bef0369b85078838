// A plain stand-in for the host's data management, not the host itself: one in-memory store of
// objects, data values and named relations, the host's generators, and the loading of a plug-in's
// providers through its attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data.Management.Activator;

namespace TorneTec.Hbc.Data.Management.Activator {
	/// <summary>A name that a plug-in class registers, or that a provider method serves.</summary>
	public abstract class ActivatorAttribute : Attribute {
		protected ActivatorAttribute(string name) {
			Name = name;
		}

		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RelationAccessorAttribute(string name) : ActivatorAttribute(name) { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class GeneratorAttribute(string name) : ActivatorAttribute(name) { }

	[AttributeUsage(AttributeTargets.Method)]
	public class RelationAccessorProviderAttribute(string name) : ActivatorAttribute(name) { }

	[AttributeUsage(AttributeTargets.Method)]
	public class GeneratorProviderAttribute(string name) : ActivatorAttribute(name) { }
}

namespace TorneTec.Hbc.Data.Management {
	public interface IInitializationInfo {
		Access Access { get; }
		Access BaseAccess { get; }
	}

	public class DataAspect : IInitializationInfo {
		internal const string Occurrences = "torneTec_EIF_SWModule_Occurrence";
		private const string Copies = "torneTec_EIF_CopyConfig";
		private const string OpcodeSequences = "torneTec_EIF_Datahandler_Opcode_Sequence";

		/// <summary>Names that are one relation here, and the name that it is stored under.</summary>
		private static readonly Dictionary<string, string> SameRelation = new Dictionary<string, string> {
			{ "torneTec_EIF_Datahandler_SWModule_Occurrence", Occurrences },
			{ "torneTec_EIF_Datahandler_ACM_OccurrenceAdder", Occurrences },
			{ "torneTec_EIF_GUIHandler_Dragover", Occurrences },
			{ "torneTec_EIF_Datahandler_SWModule", "torneTec_EIF_SWModule" },
			{ "ProjectSystemBase", "torneTec_EIF_SWModule" },
			{ "torneTec_EIF_Datahandler_Application", "torneTec_EIF_Application" },
			{ "torneTec_EIF_Datahandler_Configuration_Object_Copy", Copies },
		};

		private readonly Access access;
		private readonly Dictionary<string, Func<IInitializationInfo, IList, object>> providers = new Dictionary<string, Func<IInitializationInfo, IList, object>>();
		private readonly List<IObjectBase> objects = new List<IObjectBase>();
		private readonly Dictionary<(IObjectBase, string), object> values = new Dictionary<(IObjectBase, string), object>();
		private readonly Dictionary<string, StoredRelation> relations = new Dictionary<string, StoredRelation>();

		public DataAspect(Access access) {
			this.access = access;
		}

		Access IInitializationInfo.Access => access;
		Access IInitializationInfo.BaseAccess => access;

		internal IEnumerable<IObjectBase> Objects => objects;

		/// <summary>Registers, for each name that a class of the plug-in declares, the provider method with the same name.</summary>
		public void Load(Assembly plugIn) {
			foreach (Type type in plugIn.GetTypes()) {
				List<string> names = type.GetCustomAttributes<ActivatorAttribute>(false).Select(a => a.Name).ToList();
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
					foreach (ActivatorAttribute provider in method.GetCustomAttributes<ActivatorAttribute>().Where(p => names.Contains(p.Name))) {
						providers[provider.Name] = method.CreateDelegate<Func<IInitializationInfo, IList, object>>();
					}
				}
			}
		}

		public IObjectBase CreateObject(string entityTypeName, string name) {
			IObjectBase obj = new StoredObject();
			objects.Add(obj);
			GetDataAccessor<string>("EntityTypeName").SetValue(obj, entityTypeName);
			GetDataAccessor<string>("Name").SetValue(obj, name);
			return obj;
		}

		/// <summary>Removes the object from the store and from every relation, with its own links.</summary>
		internal void Delete(IObjectBase obj) {
			objects.Remove(obj);
			foreach (StoredRelation relation in relations.Values) {
				relation.Drop(obj);
			}
		}

		public IDataAccessor<T> GetDataAccessor<T>(string name) {
			return new DataAccessor<T>(values, name);
		}

		public IRelationAccessor GetRelationAccessor(string name, params object[] args) {
			if (providers.TryGetValue(name, out Func<IInitializationInfo, IList, object> provider)) {
				return (IRelationAccessor)provider(this, args);
			}
			switch (name) {
				case "torneTec_EIF_Inverted":
					return new InverseRelation(this, (IRelationAccessor)args[1]);
				case "torneTec_EIF_Datahandler_Configuration_Object_Original":
					return new InverseRelation(this, Stored(Copies));
				case "torneTec_EIF_RelationChain":
					return new ChainRelation((IRelationAccessor[])args[1]);
				case "torneTec_EIF_Concatenated":
					return new ChainRelation(args.Skip(1).Cast<IRelationAccessor>().ToArray());
				case "torneTec_EIF_TopNodes":
					return new TopNodesRelation((IObjectBase)args[1], (IRelationAccessor)args[2]);
				case "torneTec_EIF_Restricted":
					return new RestrictedRelation(GetDataAccessor<string>("EntityTypeName"), (IRelationAccessor)args[1], (string[])args[2]);
				case "torneTec_EIF_Datahandler_ACM_dsEcu_FunctionCall_Delete":
				case "torneTec_EIF_Datahandler_ACM_dsEcu_Function_Delete":
					return new DeleteRelation(this, Stored(Occurrences));
			}
			if (name.EndsWith("Inverse")) {
				return new InverseRelation(this, Stored(name.Substring(0, name.Length - "Inverse".Length)));
			}
			return Stored(name);
		}

		public IGenerator<T> GetGenerator<T>(string name, params object[] args) {
			if (providers.TryGetValue(name, out Func<IInitializationInfo, IList, object> provider)) {
				return (IGenerator<T>)provider(this, args);
			}
			Func<object[], IObjectBase> generate = name switch {
				"torneTec_EIF_Datahandler_SWModule_dsEcuService_FunctionCall" => GenerateFunctionCall,
				"torneTec_EIF_Datahandler_ACM_Opcode_Sequence" => GenerateOpcodeSequence,
				"torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater" => UpdateOccurrence,
				_ => throw new NotSupportedException("No generator is named " + name),
			};
			return (IGenerator<T>)(object)new HostGenerator(generate);
		}

		private StoredRelation Stored(string name) {
			name = SameRelation.TryGetValue(name, out string same) ? same : name;
			if (!relations.TryGetValue(name, out StoredRelation relation)) {
				relations[name] = relation = new StoredRelation();
			}
			return relation;
		}

		/// <summary>args: the function, and its service ID (a byte or ushort) where it has one.</summary>
		private IObjectBase GenerateFunctionCall(object[] args) {
			IObjectBase function = (IObjectBase)args[0];
			IDataAccessor<string> entityTypeName = GetDataAccessor<string>("EntityTypeName");
			IObjectBase call = CreateObject(entityTypeName.GetValue(function).Replace("_Function_", "_FunctionCall_"), GetDataAccessor<string>("Name").GetValue(function));
			GetDataAccessor<bool>("IsFunctionCall").SetValue(call, true);
			GetDataAccessor<uint>("ServiceID").SetValue(call, args.Length > 1 ? Convert.ToUInt32(args[1]) : 0);
			IObjectBase module = new InverseRelation(this, Stored(Occurrences)).Children(function)
				.FirstOrDefault(o => entityTypeName.GetValue(o) == "torneTec_EIF_SWModule");
			GetDataAccessor<IObjectBase>("ParentSWModule").SetValue(call, module);
			Stored(Occurrences).Add(function, call);
			return call;
		}

		/// <summary>args: the opcode type, and the operands (the address, then the service ID where there is one).</summary>
		private IObjectBase GenerateOpcodeSequence(object[] args) {
			IObjectBase sequence = CreateObject("torneTec_EIF_Opcode_Sequence", (string)args[0]);
			GetDataAccessor<string>("Type").SetValue(sequence, (string)args[0]);
			GetDataAccessor<IList<object>>("Operands").SetValue(sequence, (IList<object>)args[1]);
			return sequence;
		}

		/// <summary>args: the call, and an array holding the value that becomes the service ID operand of its opcode sequence.</summary>
		private IObjectBase UpdateOccurrence(object[] args) {
			IObjectBase call = (IObjectBase)args[0];
			foreach (IObjectBase sequence in Stored(OpcodeSequences).Children(call)) {
				GetDataAccessor<IList<object>>("Operands").GetValue(sequence)[1] = ((object[])args[1])[0];
			}
			return call;
		}

		private sealed class StoredObject : IObjectBase {
		}

		private sealed class DataAccessor<T>(Dictionary<(IObjectBase, string), object> values, string name) : IDataAccessor<T> {
			public T GetValue(IObjectBase obj) => values.TryGetValue((obj, name), out object value) ? (T)value : default(T);
			public void SetValue(IObjectBase obj, T value) => values[(obj, name)] = value;
		}

		private sealed class HostGenerator(Func<object[], IObjectBase> generate) : IGenerator<IObjectBase> {
			public IObjectBase Generate(params object[] args) => generate(args);
		}
	}
}
