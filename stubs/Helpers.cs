// A plain stand-in for the host's datahandler helpers, not the host itself: the argument parser and
// the base classes of relation accessors and generators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;

namespace TorneTec.Hbc.Data.Helpers.Misc {
	public static class ArgumentParser {
		/// <summary>The index of the first schema whose types the arguments match one by one, else -1.</summary>
		public static int CheckArgumentSchema(this IList args, Type[][] schema) {
			for (int i = 0; i < schema.Length; i++) {
				if (schema[i].Length == args.Count && Enumerable.Range(0, args.Count).All(j => schema[i][j].IsInstanceOfType(args[j]))) {
					return i;
				}
			}
			return -1;
		}
	}
}

namespace TorneTec.Hbc.Data.Helpers.RelationAccessor {
	/// <summary>A relation that refuses every change unless a subclass allows it.</summary>
	public abstract class RelationAccessorBase : IRelationAccessor {
		public abstract IEnumerable<IObjectBase> TopNodes { get; }
		public abstract IEnumerable<IObjectBase> Children(IObjectBase t);

		public virtual IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {
			return new Result(false, "The relation does not support adding.");
		}

		public virtual IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {
			return CanAdd(eN, parent, follower);
		}

		public virtual IResult CanRemove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			return new Result(false, "The relation does not support removing.");
		}

		public virtual IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			return CanRemove(eN, parent);
		}
	}

	/// <summary>Forwards every call to the decorated relation.</summary>
	public class DecoratorRelationAccessor : RelationAccessorBase {
		public IRelationAccessor Decorated { get; set; }

		public override IEnumerable<IObjectBase> TopNodes => Decorated.TopNodes;
		public override IEnumerable<IObjectBase> Children(IObjectBase t) => Decorated.Children(t);
		public override IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) => Decorated.CanAdd(eN, parent, follower);
		public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) => Decorated.Add(eN, parent, follower);
		public override IResult CanRemove(IEnumerable<IObjectBase> eN, IObjectBase parent) => Decorated.CanRemove(eN, parent);
		public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent) => Decorated.Remove(eN, parent);
	}
}

namespace TorneTec.Hbc.Data.Helpers.Generator {
	public abstract class GeneratorBase<T> : IGenerator<T> {
		public abstract IEnumerable<T> GenerateMultiple1(int n, IList args);

		/// <summary>The first result of GenerateMultiple1.</summary>
		public T Generate(params object[] args) {
			return GenerateMultiple1(1, args).FirstOrDefault();
		}
	}
}
