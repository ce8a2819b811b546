/*
 * Shows or hides the object it sits on: setOnProgress(true) shows it.
 */
using UnityEngine;

public class CircularProgress : MonoBehaviour
{
    public void setOnProgress(bool on) {
        gameObject.SetActive(on);
    }
}
