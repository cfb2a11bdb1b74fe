/*
 * Switches player input between flying the player ship and walking the character inside it. Start
 * looks up the ship, its controller and the character puppeteer, then begins in OutsideShip mode.
 * Backspace in Update toggles modes through SwitchControlMode, and SetControlMode enables exactly
 * one of the two controllers.
 */
using UnityEngine;

public class ControlManager : MonoBehaviour
{
    public enum ControlMode {
        OutsideShip, InsideShip, Character
    }
    public SpaceshipControl playerShip;
    PlayerShipController playerShipController;
    Puppet playerCharacter;
    public CharacterPuppeteer playerPuppeteer;
    ShipInterior playerVisibleShipInterior;
    public ShipInterior playerPhysicsShipInterior;
    ShipModelManager playerShipModel;
    public Camera exteriorCamera;
    public ControlMode controlMode = ControlMode.OutsideShip;

    // Use this for initialization
    void Start () {
        playerShip = ShipManager.instance.playerShip;
        if (playerShip != null) {
            playerCharacter = playerShip.GetComponentInChildren<Puppet>();
            playerVisibleShipInterior = playerShip.GetComponentInChildren<ShipInterior>();
            playerShipController = playerShip.GetComponent<PlayerShipController>();
            playerShipModel = playerShip.GetComponentInChildren<ShipModelManager>();
        }
        // The puppeteer comes from the physics interior when one is assigned; otherwise the field
        // keeps its Inspector value.
        if (playerPhysicsShipInterior != null) {
            playerPuppeteer = playerPhysicsShipInterior.GetComponentInChildren<CharacterPuppeteer>();
        }
        SetControlMode(ControlMode.OutsideShip);
    }

    /// <summary>
    /// Any mode other than OutsideShip hands control to the character. Both playerPuppeteer and
    /// playerShipController must be set, because both are dereferenced here.
    /// </summary>
    public void SetControlMode(ControlMode mode) {
        if (mode == ControlMode.OutsideShip) {
            playerPuppeteer.ControlEnabled = false;
            playerShipController.Active = true;
        } else {
            playerPuppeteer.ControlEnabled = true;
            playerShipController.Active = false;
        }
        controlMode = mode;
    }

    public void SwitchControlMode() {
        // Leaving the cockpit requires the ship to have an interior; from any other mode the
        // switch returns to OutsideShip.
        if (controlMode == ControlMode.OutsideShip) {
            if (playerShip.InteriorComponent != null) {
                SetControlMode(ControlMode.Character);
            }
        }
        else {
            SetControlMode(ControlMode.OutsideShip);
        }
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Backspace)) {
            SwitchControlMode();
        }
	}
}
