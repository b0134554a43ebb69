/*
 * Networked card: on each client it shows its front texture and registers itself in GameManager
 * under its network id. Throw places the card on one of GameManager's thrown-card slots, tilted at
 * random, and animates it there through the MoveToPosition coroutine. Clicking a card during
 * PLAYING, on the client with authority over it, passes it to the owning Player's
 * PlayerMove.InitializeMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Card : NetworkBehaviour {

    public string networkId;
    public string playerNetworkId;

    public string type;
    public int value;
    public Texture frontTexture;
	
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {

    }

    public override void OnStartClient() {
        base.OnStartClient();

        GetComponent<MeshRenderer>().material.mainTexture = frontTexture;
        // The netId string is the key for GameManager's card lookups.
        networkId = GetComponent<NetworkIdentity>().netId.ToString();
        // Dictionary.Add throws if this id is already registered.
        GameManager.instance.RegisterCard(networkId, this);
    }

    public void Throw(int pos) { 
        
        float x = UnityEngine.Random.Range(-1f, 2f);
        float y = UnityEngine.Random.Range(0f, 3f);

        Ray ray = new Ray(new Vector3(x, y, -10), new Vector3(0, 0, 1));
        RaycastHit hit;
        Vector3 randomPos = Vector3.zero;

        if (Physics.Raycast(ray, out hit, 1000)) {
            randomPos = hit.point;
        }

        float rot_z = UnityEngine.Random.Range(-50f, 50f);

        // pos must index an existing slot, or the list indexer throws.
        Vector3 cardPos = GameManager.instance.thrownedCardPositions[pos] .transform.position;
        // Each card already on the table moves the new one 0.01 toward negative z, so with 3 cards
        // down the offset is -0.03 and later cards sit in front.
        cardPos = cardPos + new Vector3(0, 0, GameManager.instance.cardsOnTable.Count * (-0.01f));

        Quaternion cardRot = Quaternion.Euler(new Vector3(0, 0, rot_z));

        // The move, turn and shrink take half a second.
        StartCoroutine(MoveToPosition(cardPos, cardRot, 0.5f));
    }

    public IEnumerator MoveToPosition(Vector3 targetPosition, Quaternion targetRotation, float time)
    {
        float elapsedTime = 0f;

        Vector3 startingPosition = transform.localPosition;
        Quaternion startingRotation = transform.rotation;

        while (elapsedTime < time) {
            elapsedTime += Time.deltaTime;
            // Clamping makes the last frame land exactly on the target, with t at 1.
            if (elapsedTime > time) {
                elapsedTime = time;
            }
            transform.localPosition = Vector3.Lerp(startingPosition, targetPosition, elapsedTime / time);
            transform.rotation = Quaternion.Slerp(startingRotation, targetRotation, elapsedTime / time);
            // Scale shrinks uniformly from 8 to 6, so halfway through it is 7.
            transform.localScale = Vector3.Lerp(new Vector3(8, 8, 8), new Vector3(6, 6, 6), elapsedTime / time);
            yield return new WaitForEndOfFrame();
        }
    }

    void OnMouseDown() {

        if (GameManager.instance.gameState != GameManager.GameState.PLAYING) {
            return;
        }

        // Only the client that owns this card can start a move with it.
        if (!hasAuthority) {
            return;
        }

        // The indexer throws if the owner id was never registered.
        Player p = GameManager.instance.GetPlayer(playerNetworkId);
        p.GetComponent<PlayerMove>().InitializeMove(this);
    }
}
