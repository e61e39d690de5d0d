using UnityEngine;

/// <summary>
/// Class Description Summary : UI 카메라 매니저
///
/// UI 카메라를 관리하는 스크립트.
/// </summary>
public class CamUI : MonoBehaviour
{
    [HideInInspector]
    public Camera cam;
    /// <summary>
    /// Set by the most recent Awake, with no duplicate check.
    /// </summary>
    public static CamUI ins;

    void Awake()
    {
        ins = this;
        cam = GetComponent<Camera>(); 
    }
}
