/*
 * Level network message with two gravity components and an upside-down flag. The floats travel as
 * 16-bit half-precision values, halving their size at a cost in precision, and the calculated
 * getters return the stored values unchanged.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.Networking;

public class GyroAxisMessage : LevelMessage
{
	float _gravityX;
	float _gravityY;
	bool _isDeviceUpsideDown;

	public float gravityX {get{return _gravityX;} set{_gravityX = value;}}
	public float gravityY {get{return _gravityY;} set{_gravityY = value;}}
	public bool isDeviceUpsideDown {get{return _isDeviceUpsideDown;} set{_isDeviceUpsideDown = value;}}
	
	public float GetCalculatedX()
	{
		return gravityX;
	}
	
	public float GetCalculatedY()
	{
		return gravityY;
	}
	
	public override string ToString()
    {
        return "PlayerGyroscopeAxis: gravityX=" + gravityX + ", gravityY=" + gravityY + ", scaledX=" + GetCalculatedX() + ", scaledY=" + GetCalculatedY();
    }
	
	/// <summary>
	/// Reads in the order Serialize writes: X half, Y half, flag. Near 0.12 the half-precision step
	/// is about 0.0001, so values arrive rounded to that.
	/// </summary>
	public override void Deserialize(NetworkReader reader)
	{
		_gravityX 				= Mathf.HalfToFloat(reader.ReadUInt16());
		_gravityY 				= Mathf.HalfToFloat(reader.ReadUInt16());
		_isDeviceUpsideDown 	= reader.ReadBoolean();
	}
	
	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(Mathf.FloatToHalf(_gravityX));
		writer.Write(Mathf.FloatToHalf(_gravityY));
		writer.Write(_isDeviceUpsideDown);
	}
}
