/*
 * Renders each ship in the ships list one at a time and saves a 256-pixel square PNG thumbnail of
 * it under the project's texture resources. Awake hides the twelve named models. CaptureCo then
 * shows each listed ship and colours it for a dummy player with id 0. It waits for the frame to
 * finish rendering, copies the pixels and writes the file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ThumbnailShipCapture : MonoBehaviour
{

    public ShipBaseRender lightFighter;
    public ShipBaseRender heavyFighter;
    public ShipBaseRender carrier;
    public ShipBaseRender battleCruiser;
    public ShipBaseRender dreadnought;
    public ShipBaseRender commandShip;
    public ShipBaseRender negasphere;
    public ShipBaseRender minefield;
    public ShipBaseRender blackHole;
    public ShipBaseRender searcher;
    public ShipBaseRender doomstar;
    public ShipBaseRender unknownShip;

    private RenderTexture targetRenderTexture;

    /// <summary>
    /// Ships are captured in this list's order; only entries in this list are captured, not the
    /// named fields.
    /// </summary>
    public List<ShipBaseRender> ships = new List<ShipBaseRender>();

    private void Awake()
    {
        lightFighter.gameObject.SetActive(false);
        heavyFighter.gameObject.SetActive(false);
        carrier.gameObject.SetActive(false);
        battleCruiser.gameObject.SetActive(false);
        dreadnought.gameObject.SetActive(false);
        commandShip.gameObject.SetActive(false);
        negasphere.gameObject.SetActive(false);
        minefield.gameObject.SetActive(false);
        blackHole.gameObject.SetActive(false);
        searcher.gameObject.SetActive(false);
        doomstar.gameObject.SetActive(false);
        unknownShip.gameObject.SetActive(false);
    }

    private IEnumerator CaptureCo()
    {
        ShipBaseRender currentShip = null;
        int thumbnailSize = 256;

        Player player1 = new Player();
        player1.Init(null, Player.Type.Human, 0, "DummyPlayer", null);

        Player player2 = new Player();
        player2.Init(null, Player.Type.Human, 1, "DummyPlayer", null);

        foreach (ShipBaseRender ship in ships)
        {
            // Hiding the previous ship first keeps a single model in each capture.
            if (currentShip != null)
            {
                currentShip.gameObject.SetActive(false);
            }

            currentShip = ship;
            currentShip.gameObject.SetActive(true);
            var renders = currentShip.GetComponentsInChildren<ShipMeshRender>();
            for (int i = 0; i < renders.Length; i++)
            {
                renders[i].UpdateTexture(player1, false);
            }
            
            // Pixels are read only after WaitForEndOfFrame, so the newly shown ship has already
            // been rendered.
            yield return new WaitForEndOfFrame();

            Texture2D thumbnail = new Texture2D(thumbnailSize, thumbnailSize, TextureFormat.RGB24, false);
            // Copies the bottom-left 256×256 area of the active render target, or of the screen
            // when none is set, into an RGB24 texture with no alpha and no mipmaps.
            thumbnail.ReadPixels(new Rect(0, 0, thumbnailSize, thumbnailSize), 0, 0);

            var bytes = thumbnail.EncodeToPNG();
            // The relative path is resolved against the working directory, and each ship type gets
            // one file that a repeat run overwrites. The texture is destroyed once its bytes are
            // written.
            File.WriteAllBytes("Assets/Game/Textures/Resources/Textures/BoardEntities/Thumbnail_" + currentShip.type + ".png", bytes);
            Destroy(thumbnail);
        }
    }
}
