/*
 * Holds the parameters of a concept lookup: code system, concept, relationship, direction, start
 * level, designation language and attribute key. The class is serializable, and the full
 * constructor copies all eight arguments into public fields, with entry and exit tracing around
 * the copy.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MinoTia.EVS.CTSService
{
	[Serializable]
	internal class Context
	{
		public string code_system_id = "";
		public string concept_code = "";
		public string relationship = "";//can be null
		public bool direct_relations_only = true;
		public int start_level = 0;
		public bool source_to_target = true;
		public string designationLangugeCode = "";
		public string multiAttributesKey = "";
		/// <summary>
		/// The parameterless constructor keeps the field defaults: empty strings, direct relations
		/// only, level 0 and source-to-target direction.
		/// </summary>
		public Context()
		{
		}

		public Context(
				string code_system_id,
				string concept_code,
				bool direct_relations_only,
				bool source_to_target,
				int start_level,
				string relationship,
				string designationLangugeCode,
				string multiAttributesKey)
		{
			// The start time is taken once and passed to both Entry and Exit, so the exit trace
			// can relate to its entry.
			DateTime startTime = DateTime.UtcNow;
			if (Tracing.IWTrace.IsEntryEnabled)
				Tracing.IWTrace.Entry(System.Reflection.MethodInfo.GetCurrentMethod(), startTime);

			// The finally block makes the exit trace run even if the body ends by exception.
			try
			{
			this.code_system_id = code_system_id;
			this.concept_code = concept_code;
			this.direct_relations_only = direct_relations_only;
			this.start_level = start_level;
			this.source_to_target = source_to_target;
			this.relationship = relationship;
			this.designationLangugeCode = designationLangugeCode;
			this.multiAttributesKey = multiAttributesKey;
			}
			finally
			{
				if (Tracing.IWTrace.IsExitEnabled)
					Tracing.IWTrace.Exit(System.Reflection.MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
			}
		}
	}
}
