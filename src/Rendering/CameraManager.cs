/*
 * Keeps cameras by string label in a Hashtable. Adding an existing label throws ArgumentException,
 * GetCamera returns null for an unknown label, and SetActiveCamera ignores one, so ActiveCamera
 * stays null until a known label is set.
 */
using System.Collections;
namespace Alrotec.XEngine.Rendering
{
    public class CameraManager
    {
        private Hashtable myCameras = new Hashtable();
        private Camera activeCamera;

        public Camera ActiveCamera
        {
            get { return activeCamera; }
        }

        public void AddCamera(Camera newCamera, string cameraLabel)
        {
            myCameras.Add(cameraLabel, newCamera);
        }

        public Camera GetCamera(string cameraLabel)
        {
            return (Camera)myCameras[cameraLabel];
        }

        public void SetActiveCamera(string cameraLabel)
        {
            if (myCameras.ContainsKey(cameraLabel))
            {
                activeCamera = myCameras[cameraLabel] as Camera;
            }
        }
    }
}
