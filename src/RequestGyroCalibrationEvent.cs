/*
 * Event asking for gyro calibration, flagged when requested during the tutorial.
 */
using GalvoNor;
using UnityEngine;

public class RequestGyroCalibrationEvent : KNBaseEvent {

    public bool CalibrationDuringTutorial;

    public RequestGyroCalibrationEvent() {}
}
