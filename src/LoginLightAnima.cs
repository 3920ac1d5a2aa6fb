/*
 * Pulses the assigned image's alpha between 0 and 1, one step per physics tick, keeping its
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginLightAnima : MonoBehaviour {
	public Image iLight;

    private float lightAlpha;
    /// <summary>
    /// 1 fades in and 0 fades out; any other value freezes the alpha.
    /// </summary>
    private int aUp = 1;
    private const float LIGHT_SPEED = 0.02f;
    void FixedUpdate()
    {
        if (aUp == 1)
        {
            lightAlpha += LIGHT_SPEED;
            // Clamping absorbs float drift; each full sweep takes about 50 fixed steps.
            if (lightAlpha >= 1)
            {
                aUp = 0;
                lightAlpha = 1;
            }
        }
        else if (aUp == 0)
        {
            lightAlpha -= LIGHT_SPEED;
            if (lightAlpha <= 0)
            {
                aUp = 1;
                lightAlpha = 0;
            }
        }


        iLight.color = new Color(iLight.color.r, iLight.color.g, iLight.color.b, lightAlpha);
    }
}
