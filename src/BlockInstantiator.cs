using UnityEngine;

/// <summary>
/// Lays the rows of blocks. Its Mover falls with the matrix, so its position is always that of the
/// newest row; once that row is a whole row below the top, a new row is laid above it.
/// </summary>
public class BlockInstantiator : MonoBehaviour
{
    public GameObject blockPrefab;
    public int columns;
    public int firstRows;
    [Tooltip("Distance between the centres of neighbouring blocks")]
    public Vector2 spacing;

    private Vector3 topPosition;

    void Awake()
    {
        topPosition = transform.position;
    }
    void Update()
    {
        while(topPosition.y - transform.position.y >= spacing.y){
            transform.position += Vector3.up * spacing.y;
            LayRow();
        }
    }

    void LayRow()
    {
        for (int i = 0; i < columns; i++)
        {
            Instantiate(blockPrefab, transform.position + Vector3.right * (spacing.x * i), Quaternion.identity);
        }
    }

    public void ResetSpawnPosition()
    {
        // Rows are laid from the bottom up, so the last one laid is the newest, at the top.
        transform.position = topPosition - Vector3.up * (spacing.y * firstRows);
        for (int i = 0; i < firstRows; i++)
        {
            transform.position += Vector3.up * spacing.y;
            LayRow();
        }
    }
    public void MoveSpawnPosition(Vector3 offset)
    {
        transform.position += offset;
    }
}
