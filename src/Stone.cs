/*
 * A collectible stone that hides itself if PlayerData already marks its ID as found. On pickup it
 * records the find, plays its sound and particles, and destroys itself.
 */
using UnityEngine;

public class Stone : CacheBehaviour 
{
    public int StoneID;

    [SerializeField]
    ParticleSystem _pickUpParticlesPrefab;

    AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = transform.GetComponent<AudioSource>();
        gameObject.SetActive(   gameObject.activeSelf && 
                                !PlayerData.instance.stoneFound[StoneID]);
    }

    public void pickupItem()
    {
        // The clip plays on the background audio source because this object is destroyed at the
        // end.
        SoundManager.instance.backgroundAudio.PlayOneShot(_audioSource.clip);

        bool[] foundStones = PlayerData.instance.stoneFound;

        foundStones[StoneID] = true;

        PlayerData.instance.stoneFound = foundStones;

        var position = new Vector3(cachedTransform.position.x,
            cachedTransform.position.y,
            _pickUpParticlesPrefab.transform.position.z);

        Instantiate(_pickUpParticlesPrefab, position, Quaternion.identity);

        Destroy(gameObject);
    }


}
