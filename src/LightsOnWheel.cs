/*
 * Sets the intensity of the Light on this GameObject, cached in Awake.
 */
using UnityEngine;

public class LightsOnWheel : MonoBehaviour {

    Light myLight;

    void Awake() {
        myLight = GetComponent<Light>();
    }
    public void SetLightAmount(float value) {
        myLight.intensity = value;
    }
}
