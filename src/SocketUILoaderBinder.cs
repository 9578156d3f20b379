/*
 * Hides its loader at start and hands it to the socket manager, which shows it on resume and hides
 * it on connect.
 */
using UnityEngine;

public class SocketUILoaderBinder : MonoBehaviour
{
    public GameObject m_Loader;

    private void Start()
    {
        m_Loader.SetActive(false);
        if (SocketIOManager.Instance != null)
        {
            SocketIOManager.Instance.loaderUI = m_Loader;
        }
    }




}
