/*
 * Each key button forwards its letter to one static callback shared by all keys; SetCallback must
 * run before any key is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class KeyBoardBtnViewPresenter : MonoBehaviour
{
    private static Action<String> OnClickCallback;
    public string letter;

    public static void SetCallback(Action<String> callback)
    {
        OnClickCallback = callback;
    }
   
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() => {
            OnClickCallback(letter);
        });
    }         
}
