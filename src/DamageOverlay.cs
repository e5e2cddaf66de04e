/*
 * Shows a bite or damage image at a random spot, angle and size on the canvas, picking a weighted
 * random sprite from a database entry keyed by dinosaur tag. Two setters let other code drive the
 * alpha of the overall canvas group and of the damage group separately.
 */
using System;
using TalnoDex.Scripts;
using TalnoDex.Scripts.UI;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Random = System.Random;

public class DamageOverlay : MonoBehaviour
{
    public Image overlayImage; // Image to overlay
    public DamageOverlaySpriteDatabase overlayDatabase;

    public CanvasGroup canvasGroup;
    public CanvasGroup damageCanvasGroup;

    void Start()
    {
        overlayImage.enabled = false;
    }


    public void UpdateCanavasAlpha(float value)
    {
        canvasGroup.alpha = value;
    }

    public void UpdateBiteAlpha(float value)
    {
        damageCanvasGroup.alpha = value;
    }

    public void ShowRandomDamage(EnemyInfo.DinoTag dinoTag)
    {
        var overlayUI = overlayDatabase.GetOverlay(dinoTag);

        // With no entry or no sprites, the image is hidden instead of showing a stale sprite.
        if (overlayUI == null || overlayUI.weightedSprite.Length == 0)
        {
            overlayImage.enabled = false;
            return;
        }

        overlayImage.sprite = overlayUI.GetRandomSprite();
        overlayImage.preserveAspect = true;


        RectTransform canvasRect = overlayImage.canvas.GetComponent<RectTransform>();

        var width = canvasRect.rect.width;
        var height = canvasRect.rect.height;

        // Random.Range with floats can return either end. The offset runs from minus half to plus
        // half the canvas size around the anchor.
        float randomX = UnityEngine.Random.Range(0, width) - width / 2;
        float randomY = UnityEngine.Random.Range(0, height) - height / 2;

        overlayImage.rectTransform.anchoredPosition = new Vector2(randomX, randomY);
        overlayImage.rectTransform.rotation =
            Quaternion.Euler(0, 0, UnityEngine.Random.Range(-90f, 90f));


        float minValueFromScreenWidthHeight = Mathf.Min(width, height);

        // Scale tracks the canvas's shorter side over 1000. On 1920x1080 the factor is 1.08, so a
        // 0.5–1 range gives 0.54–1.08.
        float normalizeFromMinScreenWidthHeight = minValueFromScreenWidthHeight / 1000f;

        float scale = UnityEngine.Random.Range(overlayUI.minScale, overlayUI.maxScale) *
                          normalizeFromMinScreenWidthHeight;


        overlayImage.rectTransform.localScale = new Vector3(scale, scale, 1);

        overlayImage.enabled = true;
    }
}
