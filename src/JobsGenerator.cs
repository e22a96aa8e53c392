/*
 * Hands out timed jobs and keeps a saved rating. Awake turns its child transforms into spawn
 * points and loads the rating. Update counts down the current job, takes a point off when time
 * runs out, and spawns a new job after 50 seconds without one. Complete adds a point on success,
 * and a rewarded ad halves a negative rating.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class JobsGenerator : MonoBehaviour 
{
    public static JobsGenerator inst = null;

    private Vector3[] points;
    private float interval = 50;
    /// <summary>
    /// The timer starts above interval, so the first job spawns on the first Update.
    /// </summary>
    private float timer = 95;

    public Transform messageDestrEnems;
    public Transform messageRatingProblem;

    private float timeForJob = 200f;
    private float timeForJobCur = 200f;
    public Image progress;

    public Text ratingText;

    public Transform[] prefs;
    public Image imageRat;
    public Sprite goodRat, badRat;
    private Transform curJob;

    public static int rating;

    void Awake()
    {
        inst = this;


        // Positions are copied before the children are destroyed, so only the points remain.
        points = new Vector3[transform.childCount];
        var q = new Transform[transform.childCount];
        for(int i = 0; i < transform.childCount; i++)
        {
            points[i] = transform.GetChild(i).position;
            q[i] = transform.GetChild(i);
        }

        for(int i = 0; i < q.Length; i++)
        {
            Destroy(q[i].gameObject);
        }

        SetRating(PlayerPrefs.GetInt("SuperManRating"));
    }

    void SetRating(int i)
    {
        rating = i;
        PlayerPrefs.SetInt("SuperManRating", rating);
        if (ratingText == null)
            return;
        ratingText.text = "" + rating;
        if (rating < 0)
        {
            imageRat.sprite = badRat;
            ratingText.color = new Color(1,0,0,1);
        }
        else
        {
            imageRat.sprite = goodRat;
            ratingText.color = new Color(0, 1, 0, 1);
        }
    }

    public void Complete()
    {
        curJob = null;
        messageDestrEnems.gameObject.SetActive(false);
        SetRating(rating + 1);
    }

	void Update ()
    {
        if (curJob != null)
        {
            timeForJobCur -= Time.deltaTime;
            // With 200 seconds in total and 150 left, the bar fills to 0.75.
            progress.fillAmount = timeForJobCur / timeForJob;
        }

        if (timeForJobCur < 0 && curJob != null)
        {
            // Destroy takes effect at the end of the frame. From the next frame curJob compares as
            // null, so the penalty is not repeated.
            Destroy(curJob.gameObject);
            messageDestrEnems.gameObject.SetActive(false);
            SetRating(rating - 1);
        }

        if(timer > interval)
        {
            timer = 0;
        } else
        {
            // The gap timer runs only while no job is active.
            if (curJob == null)
            {
                timer += Time.deltaTime;
            }
            return;
        }

        timeForJobCur = timeForJob;
        // Range(0,2) yields 0 or 1, and the swap keeps the two job kinds equally likely.
        int index = UnityEngine.Random.Range(0,2);
        if (index == 0)
            index = 1;
        else
            index = 0;

        if (index == 0)
        {
            messageDestrEnems.GetComponent<Text>().text = "Destroy Enemie";
            curJob = Instantiate(prefs[index], points[UnityEngine.Random.Range(0, points.Length)], new Quaternion());
        }
        if (index == 1)
        {
            messageDestrEnems.GetComponent<Text>().text = "Stop The Car!";
            CarWayPoint[] p = FindObjectsOfType<CarWayPoint>();
            CarWayPoint e = p[UnityEngine.Random.Range(0, p.Length)];
            curJob = Instantiate(prefs[index], e.transform.position, new Quaternion());
            // The car faces the first entry of its waypoint's list_otm and is launched along it at
            // 10 units per second.
            curJob.LookAt(e.list_otm[0].transform.position);
            curJob.GetComponent<Rigidbody>().velocity = curJob.forward * 10;
        }
        messageDestrEnems.gameObject.SetActive(true);
        progress.fillAmount = timeForJobCur / timeForJob;

    }

    public void PromoLook()
    {
        if (AdsManager.Instance)
        {
            AdsManager.Instance.ShowRewardedVideo(RewardedVideo);
        }
    }

    private void RewardedVideo()
    {
        if (rating < 0)
        {
            // Integer division rounds toward zero, so -5 becomes -2.
            SetRating(rating / 2);
        }

        MediatorUnityAnalytics.ShowRewardedVideo();

        messageRatingProblem.gameObject.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Wipes all saved PlayerPrefs, not just the rating, then reloads the first scene.
    /// </summary>
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
    }
}
