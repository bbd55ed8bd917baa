/*
 * Contract for objects that record to, and replay from, a ReplayData subtype T under a
 * ReplayManager.
 */
namespace flatHeroes
{
	public interface ReplayableObject<T> where T : ReplayData
	{
		void StartRecording(ReplayManager replayManager);

		T GetRecordedData();

		void StartReplaying(ReplayManager replayManager, T replayData);

		void StopRecording();

		void StopReplaying();
	}
}
