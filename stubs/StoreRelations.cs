// A plain stand-in for the host's relations, not the host itself: the stored relation, and the
// inverse, chained, top-nodes, restricted and delete relations built on others.
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;

namespace TorneTec.Hbc.Data.Management {
	/// <summary>Ordered links parent -> children; the top nodes are the children of a null parent.</summary>
	internal class StoredRelation : RelationAccessorBase {
		private readonly List<IObjectBase> topNodes = new List<IObjectBase>();
		private readonly Dictionary<IObjectBase, List<IObjectBase>> links = new Dictionary<IObjectBase, List<IObjectBase>>();

		public override IEnumerable<IObjectBase> TopNodes => topNodes.ToList();

		public override IEnumerable<IObjectBase> Children(IObjectBase t) {
			return ChildList(t, false)?.ToList() ?? new List<IObjectBase>();
		}

		public override IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {
			if (follower != null && !Children(parent).Contains(follower)) {
				return new Result(false, "The follower is not a child of the parent.");
			}
			return Result.Success;
		}

		/// <summary>Inserts before the follower, at the end without one.</summary>
		public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {
			IResult result = CanAdd(eN, parent, follower);
			if (!result.Succeeded) {
				return result;
			}
			List<IObjectBase> children = ChildList(parent, true);
			foreach (IObjectBase obj in eN) {
				children.Insert(follower == null ? children.Count : children.IndexOf(follower), obj);
			}
			return Result.Success;
		}

		public override IResult CanRemove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			return Result.Success;
		}

		/// <summary>Unlinks from the parent; an object left with no parent that is no top node loses its own links too.</summary>
		public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			foreach (IObjectBase obj in eN.ToList()) {
				ChildList(parent, false)?.Remove(obj);
				if (!topNodes.Contains(obj) && !links.Values.Any(children => children.Contains(obj))) {
					links.Remove(obj);
				}
			}
			return Result.Success;
		}

		/// <summary>Unlinks the object from every parent and drops its own links.</summary>
		internal void Drop(IObjectBase obj) {
			topNodes.Remove(obj);
			links.Remove(obj);
			foreach (List<IObjectBase> children in links.Values) {
				children.Remove(obj);
			}
		}

		private List<IObjectBase> ChildList(IObjectBase parent, bool create) {
			if (parent == null) {
				return topNodes;
			}
			if (!links.TryGetValue(parent, out List<IObjectBase> children) && create) {
				links[parent] = children = new List<IObjectBase>();
			}
			return children;
		}
	}

	/// <summary>Children(x): every object of the store whose children in the relation hold x.</summary>
	internal class InverseRelation(DataAspect store, IRelationAccessor relation) : RelationAccessorBase {
		public override IEnumerable<IObjectBase> TopNodes => Enumerable.Empty<IObjectBase>();

		public override IEnumerable<IObjectBase> Children(IObjectBase t) {
			return store.Objects.Where(o => relation.Children(o).Contains(t)).ToList();
		}

		public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			foreach (IObjectBase obj in eN.ToList()) {
				relation.Remove(parent, obj);
			}
			return Result.Success;
		}
	}

	/// <summary>Children(x): x through each relation in turn; the top nodes: the first one's through the rest.</summary>
	internal class ChainRelation(IRelationAccessor[] relations) : RelationAccessorBase {
		public override IEnumerable<IObjectBase> TopNodes => Through(relations[0].TopNodes, 1);

		public override IEnumerable<IObjectBase> Children(IObjectBase t) => Through(new[] { t }, 0);

		private IEnumerable<IObjectBase> Through(IEnumerable<IObjectBase> objects, int first) {
			foreach (IRelationAccessor relation in relations.Skip(first)) {
				objects = objects.SelectMany(relation.Children).Distinct().ToList();
			}
			return objects.ToList();
		}
	}

	/// <summary>The relation with the children of one object as its top nodes.</summary>
	internal class TopNodesRelation(IObjectBase obj, IRelationAccessor relation) : RelationAccessorBase {
		public override IEnumerable<IObjectBase> TopNodes => relation.Children(obj);

		public override IEnumerable<IObjectBase> Children(IObjectBase t) => relation.Children(t);
	}

	/// <summary>The relation with only the objects of the given entity types.</summary>
	internal class RestrictedRelation(IDataAccessor<string> entityTypeName, IRelationAccessor relation, string[] types) : RelationAccessorBase {
		public override IEnumerable<IObjectBase> TopNodes => relation.TopNodes.Where(o => types.Contains(entityTypeName.GetValue(o))).ToList();

		public override IEnumerable<IObjectBase> Children(IObjectBase t) => relation.Children(t).Where(o => types.Contains(entityTypeName.GetValue(o))).ToList();
	}

	/// <summary>The occurrences, whose Remove deletes the objects from the store.</summary>
	internal class DeleteRelation : DecoratorRelationAccessor {
		private readonly DataAspect store;

		public DeleteRelation(DataAspect store, IRelationAccessor occurrences) {
			this.store = store;
			Decorated = occurrences;
		}

		public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent) {
			foreach (IObjectBase obj in eN.ToList()) {
				store.Delete(obj);
			}
			return Result.Success;
		}
	}
}
