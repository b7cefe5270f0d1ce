/*
 * Reads the device position once at startup and stores latitude and longitude in public fields,
 * which stay 0 if location is disabled, times out or fails.
 */
using System.Collections;
using UnityEngine;

public class LocationService : MonoBehaviour
{
    public float lat;
    public float lng;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(StartLocationService());
    }

    private IEnumerator StartLocationService() {

        if (!Input.location.isEnabledByUser)
            yield break;

        Input.location.Start();

        // Polls once per second for up to 20 seconds while the service is still initializing.
        int maxWait = 20;

        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) {

            yield return new WaitForSeconds(1);

            maxWait--;

        }


        // A maxWait of 0 means all 20 waits were used and is treated as a timeout; each exit after
        // the service starts also stops it.
        if (maxWait < 1) {

            print("Timed out");

            Input.location.Stop();

            yield break;

            

        }
        

        if (Input.location.status == LocationServiceStatus.Failed) {

            print("Unable to determine device location");

            Input.location.Stop();

            yield break;

        } else {

     
            // Only this one reading is kept before the service stops, so later movement is not
            // tracked.
            lat = Input.location.lastData.latitude;
            lng = Input.location.lastData.longitude;
            print("Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp);

            Input.location.Stop();

        

        }

    }
}
