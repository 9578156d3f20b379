/*
 * Holds the API base address as an asset that the other scripts load from Resources.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ApiConfig", menuName = "Config/ApiConfig")]
public class ApiConfig : ScriptableObject
{
    [Header("Base URL for the API")]
    public string baseUrl = "https://api.casino-admin.example/api/app";
}
