using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.FundamentalTypes;
using torneTec.EIF.ObjectClasses;
using torneTec.EIF.ObjectClasses.Attribute;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.IAccessorAccessExtensions;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Management.Activator;
using torneTec.EIF.Tools;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
namespace torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation {
	/// <summary>
	/// This class implements a relation accessor that inserts service start and end calls around a function call occurrence.
	/// </summary>
	public class DSEcuFunctionCallsInsertAccessor : RelationAccessorBase {

		Access dataKernel;
		Access dataManagement;
		Container Handle;

		IDataAccessor<string>	datEntityTypeName	= null;
		IDataAccessor<string>	datName				= null;
		IDataAccessor<bool>		datIsAddOnCode		= null;
		IDataAccessor<bool>		datIsCondIf			= null;
		IDataAccessor<bool>		datIsCondElse		= null;

		IRelationAccessor relSWModules		= null;
		IRelationAccessor relOccurrences 	= null;
		IRelationAccessor relOccurrencesInverse = null;
		IRelationAccessor iRelObjectOriginal = null;
		IRelationAccessor relDragOver		= null;

		/// <summary>
		/// Only one constructor form is accepted: a single Container used as Handle.
		/// </summary>
		Type[][] ArgumentSchema = { new Type[] { typeof(Container) } };


		/// <summary>
		/// This constructor initializes the internal state.
		/// </summary>
		public DSEcuFunctionCallsInsertAccessor(Access kernel, Access dataManagement, IList args)
			: base() {

			this.dataKernel = kernel;
			this.dataManagement = dataManagement;

			// Init from arguments
			int argumentNumber = ArgumentParser.CheckArgumentSchema(args, ArgumentSchema);
			switch (argumentNumber) {
				case 0:
					Handle				= (Container)args[0];
					break;
				default:
					throw new NotSupportedException();
			}

			// Init members
			InitMembers();
		}


		/// <summary>
		/// Initialize all member variables.
		/// </summary>
		private void InitMembers() {
			// Always add dataaccess handles
			Handle.Add(typeof(Access),		dataManagement);
			// The kernel is registered under the "DataKernel" name because the type key already
			// holds the data management access.
			Handle.Add("DataKernel", typeof(Access),	dataKernel);

			// Init members
			datEntityTypeName = dataManagement.DataAspect.GetDataAccessor<string>("EntityTypeName");
			datName = dataManagement.DataAspect.GetDataAccessor<string>("Name");
			datIsCondIf = dataManagement.DataAspect.GetDataAccessor<bool>("IsCondIf");
			datIsCondElse = dataManagement.DataAspect.GetDataAccessor<bool>("IsCondElse");
			datIsAddOnCode = dataManagement.DataAspect.GetDataAccessor<bool>("IsAddOnCode");
			relOccurrences = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_Occurrence", Handle);
			relOccurrencesInverse = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_OccurrenceInverse", Handle);
			relSWModules = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);
			iRelObjectOriginal = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Configuration_Object_Original", Handle);
			relDragOver = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_GUIHandler_Dragover");
		}  // InitMembers


		public override IEnumerable<IObjectBase> TopNodes {
			get {
				// This relation exposes no top nodes; it only acts through Children and Add.
				return Enumerable.Empty<IObjectBase>();
			}
		}


		public override IEnumerable<IObjectBase> Children(IObjectBase t) {
			// Only modules flagged as add-on code count as children.
			return relSWModules.Children(t).Where(obj => datIsAddOnCode.GetValue(obj));
		}


		/// <summary>
		/// Checks if this object can be added as child to another object. 
		/// Can be overwritten by base class.
		/// </summary>
		/// <param name="follower">Can be null. Overwrites logic that one
		/// adds only to a node where no following node is given.</param>
		public override IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {
			// Predicates
			Result res = new Result(false);

			// Only the first dragged node is checked and inserted. An empty sequence throws here.
			IObjectBase currentNode = eN.First();
			// Must be implementable by this relation
			if (datEntityTypeName.GetValue(currentNode) != "torneTec_EIF_SWModule_Occurrence") {
				res.SetMessageInformation("Entity is not supported.", "");
				return res;
			}

			// It must not be an if or else to add
			if (datIsCondIf.GetValue(currentNode) || datIsCondElse.GetValue(currentNode)) {
				res.SetMessageInformation("Entity is not supported", "");
				return res;
			}

			IObjectBase oldSWModule = relOccurrencesInverse.Children(currentNode)
				.Where(o => datEntityTypeName.GetValue(o) == "torneTec_EIF_SWModule_Occurrence").FirstOrDefault();
			if (oldSWModule == null) {
				res.SetMessageInformation("Entity is not supported", "");
				return res;
			}


			// A null follower passes this check; Add rejects it separately.
			if (follower != null && datEntityTypeName.GetValue(follower) != "torneTec_EIF_SWModule") {
				res.SetMessageInformation("Operation is not supported", "");
				return res;
			}

			// Get Ecu Service TopNode to the target
			IObjectBase swModuleTarget = iRelObjectOriginal.Children(follower).FirstOrDefault();
			// The service occurrence is matched by name, ignoring case, against two accepted
			// names. It is null when the module has neither.
			IObjectBase ecuServiceTarget = relOccurrences.Children(swModuleTarget).Where(
				o => {
					string OccName = datName.GetValue(o).ToLower();
					if ((OccName == "dsecu_service") || (OccName == "dsecuint_service")) {
						return true;
					}
					return false;
				}).FirstOrDefault();

			// Check if the add operation is legal to the dsEcuDrag-Over relation
			if (!relDragOver.CanAdd(ecuServiceTarget, oldSWModule, currentNode).Succeeded) {
				res.SetMessageInformation("Add error in base relation.", "");
				return res;
			}

			return Result.Success;
		}


		/// <summary>
		/// Called to perform the actual addition.
		/// </summary>
		/// <param name="follower">Can be null, in case of full list replace.</param>
		public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower) {

			// If we can't add...
			if (!CanAdd(eN, parent, follower).Succeeded) {
				return Result.Error;
			}
			IObjectBase source = eN.First();

			// If follower == null --> not allowed
			if (follower == null) {
				return Result.Error;
			}

			IObjectBase swModuleParent = relOccurrencesInverse.Children(source).Where(o => datEntityTypeName.GetValue(o) == "torneTec_EIF_SWModule_Occurrence").FirstOrDefault();
			IObjectBase swModuleTarget = iRelObjectOriginal.Children(follower).FirstOrDefault();

			if (!PerformAdd(source, swModuleParent, swModuleTarget)) {
				return Result.Error;
			}

			// Return success
			return Result.Success;
		}


		private bool PerformAdd(IObjectBase obj, IObjectBase parent, IObjectBase swModule) {
			// The following sibling is captured before anything is inserted. This lets the end
			// call land directly after obj, even after a start call has been inserted before it.
			// If obj is the last child, next is null. If obj is not among the parent's children,
			// IndexOf gives -1 and the first child is returned instead.
			IObjectBase next = GetNext(parent, obj);
			if (obj == null) {
				return false;
			}

			// Get Ecu Service to add the function call to
			IObjectBase ecuService = relOccurrences.Children(swModule).Where(
				o => {
					string OccName = datName.GetValue(o).ToLower();
					if ((OccName == "dsecu_service") || (OccName == "dsecuint_service")) {
						return true;
					}
					return false;
				}).FirstOrDefault();

			// Create flag container to communicate new node name to the occurrence updater
			Container initFlags = new Container("Flags", "List of flags used for importing information");

			// The Handle is cloned so the service name keys added below do not leak into the
			// shared handle.
			Container argsAdd = Handle.Clone();
			argsAdd.Add("SetServiceName", datName.GetValue(obj));

			// InsertPosition is matched ignoring case. "above" inserts only the start call,
			// "below" only the end call. Empty or any other value inserts both.
			string insertPosition = Handle.Get<string>("InsertPosition");

			bool addBefore = true;
			bool addAfter = true;
			if (!string.IsNullOrEmpty(insertPosition)) {
				insertPosition = insertPosition.ToLower();
				if (insertPosition == "above") {
					addAfter = false;
				}
				if (insertPosition == "below") {
					addBefore = false;
				}
			}

			if (addBefore) {
				// Create Service call start
				argsAdd.Add("SetServiceNamePos", "_Start");
				IRelationAccessor relBefore = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall", argsAdd, initFlags);
				if (!relBefore.Add(ecuService, parent, obj).Succeeded) {
					return false;
				}
				// The suffix is removed so the end call can set its own value on the same
				// container.
				argsAdd.Remove("SetServiceNamePos");
			}

			if (addAfter) {
				// Create Service call end
				argsAdd.Add("SetServiceNamePos", "_End");
				IRelationAccessor relAfter = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall", argsAdd, initFlags);
				// Inserted before the captured sibling, or at the end when next is null.
				if (!relAfter.Add(ecuService, parent, next).Succeeded) {
					return false;
				}
			}
			return true;
		}


		private IObjectBase GetNext(IObjectBase parent, IObjectBase current) {
			List<IObjectBase> children = relOccurrences.Children(parent).ToList();
			int index = children.IndexOf(current);

			IObjectBase next = index + 1 < children.Count ? children[index + 1] : null;
			return next;
		}
	}
}
