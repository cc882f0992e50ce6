/// <summary>
/// Holds the outcome of the camera, gyroscope and accelerometer checks. Each enum maps 0 to
/// NO_RESULT, so a new instance reads as "no result" until a check assigns a value.
/// </summary>
public class DeviceTestResult
{
    public DeviceTestCameraResultType CameraResult;
    public DeviceTestGyroResultType GyroResult;
    public DeviceTestAccelerometerResultType AccelResult;

    public enum DeviceTestCameraResultType
    {
        WEBCAM_NO_RESULT = 0,
        WEBCAM_OK = 1,
        WEBCAM_NOT_FOUND = 2,
        WEBCAM_NOT_RUNNING = 3,
        WEBCAM_NOT_SUPPORTED = 4,
        WEBCAM_NO_TEXTURE = 5,
        WEBCAM_NO_PIXELS = 6,
        WEBCAM_ALL_PIXELS_SAME_COLOR = 7
    }

    public enum DeviceTestGyroResultType
    {
        GYRO_NO_RESULT = 0,
        GYRO_OK = 1,
        GYRO_FAILED = 2
    }

    public enum DeviceTestAccelerometerResultType
    {
        ACCEL_NO_RESULT = 0,
        ACCEL_OK = 1,
        ACCEL_FAILED = 2,
    }
}
