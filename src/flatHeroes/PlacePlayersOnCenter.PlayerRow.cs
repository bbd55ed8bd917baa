using UnityEngine;

namespace flatHeroes
{
    public partial class PlacePlayersOnCenter
    {
        /// <summary>
        /// A row of numPlayers slots centred in front of the camera, CalculateFarFromCamera away and
        /// downOffset up the camera's vertical: initial is the first slot and slot i is initial + i
        /// * gap. The spacing grows with the distance, so the row keeps its size on screen.
        /// </summary>
        void CalculcateInitialAndEndPlayerPosition(int numPlayers, out Vector3 initial, out Vector3 gap)
        {
            Transform camera = CameraUtils.main.transform;
            float far = CalculateFarFromCamera();
            Vector3 center = camera.position + camera.forward * far + camera.up * downOffset;
            gap = camera.right * CalculateSpaceBetweenPlayers() * far;
            initial = center - gap * (Mathf.Max(numPlayers, 1) - 1) * 0.5f;
        }
    }
}
