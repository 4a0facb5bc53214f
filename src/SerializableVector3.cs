using UnityEngine;

/// <summary>
/// Plain float triple marked System.Serializable. The implicit conversions both ways let it be
/// assigned to and from Vector3 without casts.
/// </summary>
[System.Serializable]
public struct SerializableVector3 {

    /// <summary>
    /// x component
    /// </summary>
    public float x;

    /// <summary>
    /// y component
    /// </summary>
    public float y;

    /// <summary>
    /// z component
    /// </summary>
    public float z;


    /// <summary>
    /// Constructor de clase
    /// </summary>
    public SerializableVector3(float rX, float rY, float rZ){
        x = rX;
        y = rY;
        z = rZ;
    }

    /// <summary>
    /// Returns a string representation of the object
    /// </summary>
    public override string ToString(){
        // Uses the current culture, so decimals may print with a comma.
        return string.Format("[{0}, {1}, {2}]", x, y, z);
    }
    
    public static implicit operator Vector3(SerializableVector3 rValue){
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }
    
    public static implicit operator SerializableVector3(Vector3 rValue){
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}
