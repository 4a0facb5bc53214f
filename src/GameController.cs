/*
 * Builds the match when the scene starts and declares the winner. Start creates one player per
 * player spawn point. For each player it also creates a unit spawner, a lung bar and a health bar.
 * Each new player stays inactive until it is fully wired, and only then is it switched on.
 * OnPlayerDeath removes the dead player from players. When only one player is left, it animates
 * the win banner and NextLevel loads a random scene four seconds later. Other components reach
 * this object through Instance, which Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {
    [SerializeField]
    private GameObject playerPrefab;
    [SerializeField]
    private GameObject unitPrefab;
    [SerializeField]
    private GameObject spawnPointPrefab;
    [SerializeField]
    private NetworkConnection connection;
    [SerializeField]
    private Transform[] playerSpawnPoints;
    [SerializeField]
    private Transform[] npcSpawnPoints;
    [SerializeField]
    private Transform[] npcSpawnPointsB;
    [SerializeField]
    private Transform[] npcSpawnPointsWaypoints;
    [SerializeField]
    private Color[] playerColors;
    [SerializeField]
    private LungDisplay playerUI;
    [SerializeField]
    private HealthDisplay playerHealth;
    [SerializeField]
    private bool isServer;
    [SerializeField]
    private Text playerWinText;

    private PrefabPool unitPool;
    /// <summary>
    /// Set in Awake, so a second controller in the scene replaces the first.
    /// </summary>
    private static GameController instance;
    private List<Player> players;

    public static GameController Instance {
        get { return instance; }
    }

    public Color[] PlayerColors {
        get { return playerColors; }
    }

    public List<Player> Players {
        get { return players; }
    }

    private void Awake() {
        instance = this;
        players = new List<Player>();
    }

    private void Start() {
        unitPool = new PrefabPool(unitPrefab, 25, true);

        // The index i is the player index. playerColors, npcSpawnPoints, npcSpawnPointsB and
        // npcSpawnPointsWaypoints each need at least as many entries as playerSpawnPoints, or the
        // indexing below throws.
        for (int i = 0; i < playerSpawnPoints.Length; i++) {
            GameObject spawned = GameObject.Instantiate(playerPrefab);
            // Start and Update on the player's components wait while it is inactive, so they first
            // run after PlayerIndex, color and the death handler are set.
            spawned.SetActive(false);
            spawned.transform.position = playerSpawnPoints[i].position;
            spawned.transform.rotation = playerSpawnPoints[i].rotation;

            Player player = spawned.GetComponent<Player>();
            player.PlayerDeathEvent += OnPlayerDeath;
            player.PlayerIndex = i;
            player.playerColor = playerColors[i];

            players.Add(spawned.GetComponent<Player>());

            AssignColor[] colorAssigners = spawned.GetComponents<AssignColor>();
            for (int j = 0; j < colorAssigners.Length; j++) {
                colorAssigners[j].Assign(i);
            }

            GameObject spawner = GameObject.Instantiate(spawnPointPrefab);
            // The spawner sits one unit in front of the spawn point, along its forward axis.
            spawner.transform.position = playerSpawnPoints[i].position + playerSpawnPoints[i].forward;
            spawner.transform.rotation = playerSpawnPoints[i].rotation;
            spawner.GetComponent<UnitController>().Owner = spawned.GetComponent<Player>();
            spawner.GetComponent<UnitController>().Color = playerColors[i];
            spawner.GetComponent<UnitController>().spawnPoint = npcSpawnPoints[i];
            spawner.GetComponent<UnitController>().endPoint = npcSpawnPointsB[i];
            spawner.GetComponent<UnitController>().rallyPoint = npcSpawnPointsWaypoints[i];

            LungDisplay display = GameObject.Instantiate(playerUI);
            display.Player = spawned.GetComponent<Player>();
            // Passing false keeps each copy's layout relative to the template's canvas parent
            // instead of its world position.
            display.transform.SetParent(playerUI.transform.parent, false);
            display.gameObject.SetActive(true);

            HealthDisplay health = GameObject.Instantiate(playerHealth);
            health.Player = spawned.GetComponent<Player>();
            health.transform.SetParent(playerUI.transform.parent, false);
            health.gameObject.SetActive(true);

            spawned.SetActive(true);
        }
    }

    private void OnUnitMove(GameObject go, Vector3 to) {
    }

    public void MoveUnit(int target, Vector3 to) {
        players[target].transform.position = to;
    }

    void OnPlayerDeath(Player player) {
        // A death never empties the list, so players[0] below always exists.
        if (players.Count > 1)
            players.Remove(player);

        // With three players, the second removal leaves one and starts the win sequence. With two
        // players, the first removal does.
        if (players.Count == 1) {
            Vector3 to = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);

            playerWinText.transform.parent.DOMove(to, 1.5f).SetEase(Ease.OutElastic);
            // PlayerIndex counts from zero, so index 0 shows as Player 1.
            playerWinText.text = "Player " + (players[0].PlayerIndex + 1) + " wins!";
            playerWinText.color = playerColors[players[0].PlayerIndex];
            StartCoroutine(NextLevel());
        }
    }

    IEnumerator NextLevel() {
        yield return new WaitForSeconds(4f);

        // The integer Random.Range leaves out its upper bound, so the build index is 2, 3 or 4.
        SceneManager.LoadScene(UnityEngine.Random.Range(2, 5));
    }

    private void Update() {

    }
}
