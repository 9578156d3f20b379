using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clicking a button whose name does not end in "Target" makes it the source; clicking a "Target"
/// button flies a copy of the source's prefab to it.
/// </summary>
public class BetsToTarget : MonoBehaviour
{
    public List<GameObject> betPrefabs; // List of prefab images
    public Transform betParent;         // The canvas parent
    public GameObject DefaultTarget;    // The Default target

    public float moveDuration = 0.5f;   // The time to move the temp wallet
    public float destroyDelay = 0.5f;  // The delay after reaching the target
    private RectTransform selectedSource; // The clicked default button

    private void Start()
    {
        // Set the default selected wallet
        selectedSource = DefaultTarget.GetComponent<RectTransform>();
    }

    // Function to create variable to get the button clicked then animate based on selected source
    public void OnBetTargetSelected(Button clickedButton)
    {
        string sourceName;
        RectTransform targetUIPosition = clickedButton.GetComponent<RectTransform>();

        // Return when the bet amount reaches 10000 to disable wallet animation when maximum bet is reached
        if (clickedButton.gameObject.GetComponent<FunAB.BetAmount>() != null)
        {
            // At 10000 or more the click is ignored entirely, so it neither spawns a unit nor
            // changes the selected source.
            if (clickedButton.gameObject.GetComponent<FunAB.BetAmount>().betAmount >= 10000f)
            {
                Debug.LogError("Amount REAACHED! NO ANIM ");
                return;
            }
        }

        // If the clicked button is a target, animate a unit from the selected source to it
        // Otherwise the clicked button becomes the selected source
        if (clickedButton.name.EndsWith("Target")) // Only if it's a target button
        {
            if (selectedSource == null)
            {
                return;
            }

            sourceName = selectedSource.name;

            // Find the matching prefab
            GameObject prefabToSpawn = betPrefabs.Find(prefab => prefab.name == sourceName);

            if (prefabToSpawn != null)
            {
                // Spawn and animate the object toward the target position
                GameObject newBetInstance = Instantiate(prefabToSpawn, selectedSource.position, Quaternion.identity, betParent);
                // The spawned unit lands 15 units below the target's pivot in world space, not on
                // the target itself.
                newBetInstance.transform.DOMove(new Vector3(targetUIPosition.position.x, targetUIPosition.position.y - 15f, targetUIPosition.position.z), moveDuration)
                    .SetEase(Ease.OutQuad)
                    .OnComplete(() =>
                    {
                        // The unit is removed destroyDelay after the move ends, so with the
                        // defaults it lives 0.5 + 0.5 = 1 second.
                        StartCoroutine(DestroyAfterDelay(newBetInstance));
                    });
            }
        }
        else
        {
            selectedSource = targetUIPosition;
        }
    }

    // Apply the delay for the animation unit
    private IEnumerator DestroyAfterDelay(GameObject obj)
    {
        yield return new WaitForSeconds(destroyDelay);
        Destroy(obj);
    }
}
