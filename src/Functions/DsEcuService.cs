/*
 * Finds the software module to use for a Source/Target pair, and hands out cached occurrence-adder
 * accessors. GetDSEcuServiceSWModule reads the module reached from Target through a composed
 * relation. When none is found, it links Source's modules under Target's application if the
 * SWModuleAdd flag is set, and otherwise falls back to Source's first module. GetOccurrenceAdder
 * keeps the accessors it builds in a small static cache, and the two methods share no state.
 */
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.EIF.Servicehandler.ACM.DsEcuService.Functions {
	public class DsEcuService {
		/// <summary>
		/// Shared by all callers for the life of the process; GetOccurrenceAdder is its only writer
		/// and clears it all at once when it grows past ten entries.
		/// </summary>
		private static Dictionary<Tuple<IObjectBase, Container, Container>, IRelationAccessor> iRelSWModule2OccurrenceAdder = 
            new Dictionary<Tuple<IObjectBase, Container, Container>, IRelationAccessor>();

		public static IObjectBase GetDSEcuServiceSWModule(Container Handle, IObjectBase Source, IObjectBase Target, Container Flags) {
			Access accDataManagement =	Handle.Get<Access>();

			IRelationAccessor relElementApplication =	accDataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Application", Handle);
			IRelationAccessor relElementProject =		accDataManagement.DataAspect.GetRelationAccessor("ProjectSystemBase", Handle);
			IRelationAccessor relElementSWModule =		accDataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule", Handle);
			IRelationAccessor relSW2Application =		accDataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", Handle, new IRelationAccessor[] { relElementApplication, relElementSWModule });
			IRelationAccessor relConfigurationObjectCopy =
														accDataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Configuration_Object_Copy", Handle);
			// Chains the top nodes of Source's module relation, the module-to-application chain
			// and the configuration copy relation; only Children(Target) of the result is read.
			IRelationAccessor relProject2SWModule =		accDataManagement.DataAspect.GetRelationAccessor(
																"torneTec_EIF_Concatenated", 
																Handle,
																accDataManagement.DataAspect.GetRelationAccessor(
																	"torneTec_EIF_TopNodes", 
																	Handle, 
																	Source, 
																	relElementSWModule),
																relSW2Application,
																relConfigurationObjectCopy);

			IEnumerable<IObjectBase> source = relElementSWModule.Children(Source);
			IObjectBase target = relProject2SWModule.Children(Target).FirstOrDefault();

			if (target == null) {
				if (Flags.Get<bool>("SWModuleAdd")) {
					IObjectBase appTarget = accDataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", Handle, Target, relElementApplication).TopNodes.FirstOrDefault();
					if (appTarget == null) {
						return null;
					}
					// Links every module of Source under the application's first top node with no
					// follower; a failed add returns null.
					bool retVal = relElementProject.Add(source, appTarget, null).Succeeded;
					if (!retVal) {
						return null;
					}
					// Re-reads the composed relation after the add; if the link still does not
					// show up, null is returned.
					target = relProject2SWModule.Children(Target).FirstOrDefault();
				}
				else {
					// Without the flag nothing is created, so Source's first module is returned,
					// or null when Source has none.
					return source.FirstOrDefault();
				}
			}

			return target;
		}

		public static IRelationAccessor GetOccurrenceAdder(Container Handle, IObjectBase iObjectSWModule, Container Flags) {
			// The cache is static and keyed by module object, Handle and Flags, so each accessor
			// keeps the settings it was built with.
			Tuple<IObjectBase, Container, Container> key = Tuple.Create(iObjectSWModule, Handle, Flags);
			if (!iRelSWModule2OccurrenceAdder.ContainsKey(key)) {
				// With 11 cached entries, a 12th distinct key clears everything and leaves only
				// itself, so the cache holds at most 11 accessors.
				if (iRelSWModule2OccurrenceAdder.Count > 10) {
					iRelSWModule2OccurrenceAdder.Clear();
				}

				iRelSWModule2OccurrenceAdder.Add(
					key, 
					Handle.Get<Access>().DataAspect.GetRelationAccessor(
						"torneTec_EIF_Datahandler_ACM_OccurrenceAdder",
						Handle,
						iObjectSWModule,
						Handle.Get<IRelationAccessor>("torneTec_EIF_Objects_Visible"),
						Flags));
			}

			return iRelSWModule2OccurrenceAdder[key];
		}
	}
}
