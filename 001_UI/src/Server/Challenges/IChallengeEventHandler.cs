/*
 * Handler contract: it is set up against a model, then receives typed events, each with an integer
 * value.
 */
using Shared.Model;

namespace Server.Challenges {
	public interface IChallengeEventHandler {
		void Initialize(TVModel model);
		void TriggerEvent(TVModel model, ChallengeEventType type, int value);
	}
}
