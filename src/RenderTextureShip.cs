/*
 * Shows one ship model at a time for a given board entity and swings the holder slowly back and
 * forth about its vertical axis. Awake starts with every model hidden. SetBoardEntity hides the
 * previous model and picks the one that matches the entity's type, or the unknown model when the
 * local player can't see the entity. It then updates the model's meshes for the entity's owner.
 */
using UnityEngine;

public class RenderTextureShip : MonoBehaviour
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

    /// <summary>
    /// The model shown last; it stays null until the first SetBoardEntity call, which is why that
    /// call checks it before hiding.
    /// </summary>
    private ShipBaseRender currentShip;
    /// <summary>
    /// Holds +1 or -1 and is flipped in Update to keep the yaw between about 150 and 210 degrees.
    /// </summary>
    private float rotDir = 1;
    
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

    public void SetBoardEntity(BoardEntity boardEntity)
    {
        if (currentShip != null)
        {
            currentShip.gameObject.SetActive(false);
        }

        // An entity the local player can't see gets the unknown model whatever its type.
        if (boardEntity.CanPlayerSee(Player.me))
        {
            switch (boardEntity.type)
            {
                case BoardEntity.Type.LIGHT_FIGHTER:
                    currentShip = lightFighter;
                    break;
                case BoardEntity.Type.HEAVY_FIGHTER:
                    currentShip = heavyFighter;
                    break;
                case BoardEntity.Type.CARRIER:
                    currentShip = carrier;
                    break;
                case BoardEntity.Type.BATTLE_CRUISER:
                    currentShip = battleCruiser;
                    break;
                case BoardEntity.Type.DREADNOUGHT:
                    currentShip = dreadnought;
                    break;
                case BoardEntity.Type.COMMAND_SHIP:
                    currentShip = commandShip;
                    break;
                case BoardEntity.Type.NEGASPHERE:
                    currentShip = negasphere;
                    break;
                case BoardEntity.Type.MINEFIELD:
                    currentShip = minefield;
                    break;
                case BoardEntity.Type.BLACK_HOLE:
                    currentShip = blackHole;
                    break;
                case BoardEntity.Type.SEARCHER:
                    currentShip = searcher;
                    break;
                case BoardEntity.Type.DOOMSTAR:
                    currentShip = doomstar;
                    break;
                // Quantum ships and any type not listed here share the unknown model.
                case BoardEntity.Type.QUANTUM_SHIP:
                    currentShip = unknownShip;
                    break;
                default:
                    currentShip = unknownShip;
                    break;
            }
        }
        else
        {
            currentShip = unknownShip;
        }
        currentShip.gameObject.SetActive(true);
        // The search runs after activation, so the chosen model's ShipMeshRenders are found.
        // GetComponentsInChildren skips inactive children by default, and each render found is
        // given the entity's owner.
        var renders = currentShip.GetComponentsInChildren<ShipMeshRender>();
        for (int i = 0; i < renders.Length; i++)
        {
            renders[i].UpdateTexture(boardEntity.owner, false);
        }
    }

    private void Update()
    {
        // Turns 4 degrees per second about local up in the current direction. A yaw below 150
        // makes the direction positive and a yaw above 210 makes it negative, so the holder sweeps
        // that band. Starting at yaw 0, it first climbs through 0 to 150 before it begins to
        // swing.
        transform.Rotate(Vector3.up, Time.deltaTime * 4 * rotDir, Space.Self);
        if (transform.rotation.eulerAngles.y < 150)
        {
            rotDir = 1;
        }
        else if (transform.rotation.eulerAngles.y > 210)
        {
            rotDir = -1;
        }
    }
}
