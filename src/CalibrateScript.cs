using UnityEngine;

public class CalibrateScript : MonoBehaviour {

	// seconds of one whole breath, in and out, until a calibration sets it
	public static float breathTime = 4f;
}
