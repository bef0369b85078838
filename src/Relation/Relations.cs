/*
 * Registers the named relation accessors and the updater generator that the data aspect can build
 * for service calls. The class attributes declare the names, and each static provider with the
 * same name builds the instance on request. Three providers wrap another named accessor in the
 * generic inverted accessor and pass args[0] through as the handle. The others directly create
 * ServiceCall, the insert accessor or OccurrenceUpdaterGenerator.
 */
using System.Collections;
using System.Collections.Generic;
using torneTec.EIF.ObjectClasses;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Management.Activator;
using torneTec.EIF.Tools.Palladion.Occurrence;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
namespace torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation {
	[RelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall_Inverted")]
	[RelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall")]
	[Generator("torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater")]
	[RelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCalls_Insert")]
	[RelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcu_Function_Delete_Inverted")]
	[RelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCall_Delete_Inverted")]

	public class Relations {

		[RelationAccessorProvider("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall_Inverted")]
		public static IRelationAccessor ServiceCallInvertedRelation(IInitializationInfo initInfo, IList args) {
			// The inner ServiceCall accessor gets a new flags container instead of any caller
			// flags, so the inverted view shares no flag state with callers; only args[0] is
			// forwarded.
			Container argsInternal = new Container("RelationInitialisatorFlags", "Handle for flagging the initializing RelationAccessor");
			return initInfo.Access.DataAspect.GetRelationAccessor(
				"torneTec_EIF_Inverted",
				args[0],
				initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall", args[0], argsInternal));
		}


		[RelationAccessorProvider("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall")]
		public static IRelationAccessor ServiceCallRelation(IInitializationInfo initInfo, IList args) {
			// The whole argument list goes to ServiceCall unchanged.
			return new torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation.ServiceCall(args);
		}


		[GeneratorProvider("torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater")]
		public static IGenerator<IObjectBase> ServiceCallUpdater(IInitializationInfo initInfo, IList args) {
			return new Generator.OccurrenceUpdaterGenerator(initInfo, args);
		}


		[RelationAccessorProvider("torneTec_EIF_Servicehandler_ACM_dsEcu_Function_Delete_Inverted")]
		public static IRelationAccessor FunctionDeleteRelation(IInitializationInfo initInfo, IList args) {
			// Only args[0] reaches the wrapped delete accessor; any further arguments are dropped.
			return initInfo.Access.DataAspect.GetRelationAccessor(
				"torneTec_EIF_Inverted",
				args[0],
				initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_dsEcu_Function_Delete", args[0]));
		}


		[RelationAccessorProvider("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCall_Delete_Inverted")]
		public static IRelationAccessor FunctionCallDeleteRelation(IInitializationInfo initInfo, IList args) {
			return initInfo.Access.DataAspect.GetRelationAccessor(
				"torneTec_EIF_Inverted",
				args[0],
				initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_dsEcu_FunctionCall_Delete", args[0])
				);
		}


		[RelationAccessorProvider("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCalls_Insert")]
		public static IRelationAccessor DSEcuFunctionCallsInsertRelation(IInitializationInfo initInfo, IList args) {
			// BaseAccess becomes the insert accessor's kernel and Access its data management; its
			// constructor accepts only a single Container argument and throws
			// NotSupportedException for anything else.
			return new Relation.DSEcuFunctionCallsInsertAccessor(initInfo.BaseAccess, initInfo.Access, args);
		}

	}
}
