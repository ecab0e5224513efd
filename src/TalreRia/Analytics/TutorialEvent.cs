/*
 * Describes one tutorial step for analytics under op code "g.fs", mapping each field to a short
 * payload key.
 */
using System.Collections.Generic;

namespace TalreRia.Analytics
{
	public class TutorialEvent : IAnalyticsEvent
	{
		private const string _opCode = "g.fs";

		public string tutorialId;
		public string tutorialVersion;
		public bool isComplete;
		
		public string stepId;
		public int stepOrder;

		public TutorialEvent(string tutorialId, string tutorialVersion, bool isComplete, string stepId, int stepOrder)
		{
			this.tutorialId = tutorialId;
			this.tutorialVersion = tutorialVersion;
			this.isComplete = isComplete;
			this.stepId = stepId;
			this.stepOrder = stepOrder;
		}

		public string OpCode
		{
			get { return _opCode; }
		}
		
		/// <summary>
		/// Every field is always included, so a null tutorialId, tutorialVersion or stepId is sent
		/// as a null value rather than omitted.
		/// </summary>
		public Dictionary<string, object> Payload()
		{
			return new Dictionary<string, object> {
				{ "op", _opCode },
				{ "fid", tutorialId },
				{ "fv", tutorialVersion },
				{ "ic", isComplete },
				{ "si", stepId },
				{ "so", stepOrder }
			};
		}
	}
}
