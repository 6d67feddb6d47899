/*
 * Places and layers the login screen's character effects for a chosen job and sex. InitEffect runs
 * fixed steps in order. Init rebuilds mRender, adding a false flag under a "job_sex" key for each
 * assigned effect object that has a ParticleRenderQ. CloseAllEffect hides the job effects.
 * SetRender gives the matching effect and its mesh renderers a render queue above the main
 * character and layers the fire, title and ShowJob effects around other widgets. AdjustEffect then
 * shows the effects for the current job.
 */
using System.Collections.Generic;

public class LoginCharEffect : UnityEngine.MonoBehaviour
{
    public NewCharacter mChar;

    /// <summary>
    /// startingRenderQueue plus widget depths is the base for every queue computed in SetRender.
    /// </summary>
    public UIPanel mMainPanel;

    public UITexture mMainChar;

    public ParticleRenderQ JobTitleRQ;

    public ParticleRenderQ FireEffect;

    public ParticleRenderQ ZhuanPR;

    /// <summary>
    /// The six effect objects are suffixed job_sex; each pairs with a private RQ field and an MR
    /// renderer list of the same suffix.
    /// </summary>
    public UnityEngine.GameObject Effect100_200;

    public UnityEngine.GameObject Effect101_200;

    public UnityEngine.GameObject Effect102_200;

    public UnityEngine.GameObject Effect100_201;

    public UnityEngine.GameObject Effect101_201;

    public UnityEngine.GameObject Effect102_201;

    public List<UnityEngine.MeshRenderer> MR100_200 = new List<UnityEngine.MeshRenderer>();

    public List<UnityEngine.MeshRenderer> MR101_200 = new List<UnityEngine.MeshRenderer>();

    public List<UnityEngine.MeshRenderer> MR102_200 = new List<UnityEngine.MeshRenderer>();

    public List<UnityEngine.MeshRenderer> MR100_201 = new List<UnityEngine.MeshRenderer>();

    public List<UnityEngine.MeshRenderer> MR101_201 = new List<UnityEngine.MeshRenderer>();

    public List<UnityEngine.MeshRenderer> MR102_201 = new List<UnityEngine.MeshRenderer>();

    /// <summary>
    /// JobEffect and ZhuanEffect are indexed 0 to 2 for jobs 100 to 102, so each needs at least
    /// three entries.
    /// </summary>
    public List<UnityEngine.GameObject> JobEffect = new List<UnityEngine.GameObject>();

    public List<UnityEngine.GameObject> ZhuanEffect = new List<UnityEngine.GameObject>();

    /// <summary>
    /// A key exists only when that effect object has a ParticleRenderQ; the value records whether
    /// its render queue was set in this round.
    /// </summary>
    private Dictionary<string, bool> mRender = new Dictionary<string, bool>();

    private Dictionary<string, UnityEngine.GameObject> mEffects = new Dictionary<string, UnityEngine.GameObject>();

    private int mJob;

    private int mSex;

    private ParticleRenderQ RQ100_200;

    private ParticleRenderQ RQ101_200;

    private ParticleRenderQ RQ102_200;

    private ParticleRenderQ RQ100_201;

    private ParticleRenderQ RQ101_201;

    private ParticleRenderQ RQ102_201;

    /// <summary>
    /// Both dictionaries are cleared and refilled on every InitEffect call, so every mRender flag
    /// starts false again and the queues are reapplied each time.
    /// </summary>
    private void Init()
    {
        mRender.Clear();
        mEffects.Clear();

        if (Effect100_200 != null)
        {
            RQ100_200 = Effect100_200.GetComponent<ParticleRenderQ>();
            if (RQ100_200 != null)
                mRender.Add("100_200", false);
        }
        if (Effect100_201 != null)
        {
            RQ100_201 = Effect100_201.GetComponent<ParticleRenderQ>();
            if (RQ100_201 != null)
                mRender.Add("100_201", false);
        }
        if (Effect101_200 != null)
        {
            RQ101_200 = Effect101_200.GetComponent<ParticleRenderQ>();
            if (RQ101_200 != null)
                mRender.Add("101_200", false);
        }
        if (Effect101_201 != null)
        {
            RQ101_201 = Effect101_201.GetComponent<ParticleRenderQ>();
            if (RQ101_201 != null)
                mRender.Add("101_201", false);
        }
        if (Effect102_200 != null)
        {
            RQ102_200 = Effect102_200.GetComponent<ParticleRenderQ>();
            if (RQ102_200 != null)
                mRender.Add("102_200", false);
        }
        if (Effect102_201 != null)
        {
            RQ102_201 = Effect102_201.GetComponent<ParticleRenderQ>();
            if (RQ102_201 != null)
                mRender.Add("102_201", false);
        }
    }

    /// <summary>
    /// Order matters. Init must run before SetRender so the keys exist, and mJob and mSex must be
    /// assigned before SetRender and AdjustEffect, which build the key from them.
    /// </summary>
    public void InitEffect(int job, int sex)
    {
        Init();
        CloseAllEffect();
        mJob = job;
        mSex = sex;
        SetRender();
        AdjustEffect();
    }

    private void SetRender()
    {
        // The key check ensures that the RQ field used in the switch is non-null, since keys are
        // added only for found components. Example: job 101 and sex 201 give the key "101_201".
        if (mRender.ContainsKey(mJob + "_" + mSex) && !mRender[mJob + "_" + mSex])
        {
            // Example: startingRenderQueue 3000 and main character depth 5 give 3009.
            int index = mMainPanel.startingRenderQueue + mMainChar.depth + 4;
            switch (mJob)
            {
                case 100:
                    switch (mSex)
                    {
                        case 200:
                            RQ100_200.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR100_200)
                            {
                                if (i != null)
                                {
                                    // In Unity, reading material gives each renderer its own
                                    // material instance; the comparison avoids reassigning a queue
                                    // that already matches.
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                        case 201:
                            RQ100_201.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR100_201)
                            {
                                if (i != null)
                                {
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                    }
                    break;
                case 101:
                    switch (mSex)
                    {
                        case 200:
                            RQ101_200.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR101_200)
                            {
                                if (i != null)
                                {
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                        case 201:
                            RQ101_201.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR101_201)
                            {
                                if (i != null)
                                {
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                    }
                    break;
                case 102:
                    switch (mSex)
                    {
                        case 200:
                            RQ102_200.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR102_200)
                            {
                                if (i != null)
                                {
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                        case 201:
                            RQ102_201.SetRenderQ(index);
                            foreach (UnityEngine.MeshRenderer i in MR102_201)
                            {
                                if (i != null)
                                {
                                    if (i.material.renderQueue != index)
                                    {
                                        i.material.renderQueue = index;
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
            // Any existing key uses only jobs 100 to 102 and sexes 200 or 201, so one of the cases
            // above has run before the flag is set.
            mRender[mJob + "_" + mSex] = true;
        }

        int MainRenderQueue = 3048;

        // Each layering step is skipped when its reference widget or list is missing, leaving that
        // effect's queue unchanged.
        if (mMainPanel != null)
        {
            if (mMainChar != null)
            {
                // The fire effect goes one below the main character's queue position, so it draws
                // behind it; with 3000 and depth 5 it gets 3004.
                MainRenderQueue = mMainPanel.startingRenderQueue + mMainChar.depth - 1;
                FireEffect.SetRenderQ(MainRenderQueue);
            }

            if (mChar != null)
            {
                if (mChar.mChars != null && mChar.mChars.Count > 0)
                {
                    // The job title effect sits one above the title sprite of the first character
                    // slot, and the ShowJob effect one above the first job button.
                    MainRenderQueue = mMainPanel.startingRenderQueue + mChar.mChars[0].CharTitle.depth + 1;
                    JobTitleRQ.SetRenderQ(MainRenderQueue);
                }

                if (mChar.ShowJobButton != null && mChar.ShowJobButton.Count > 0)
                {
                    MainRenderQueue = mMainPanel.startingRenderQueue + mChar.ShowJobButton[0].depth + 1;
                    ZhuanPR.SetRenderQ(MainRenderQueue);
                }
            }
        }
    }

    private void AdjustEffect()
    {
        foreach (string i in mEffects.Keys)
        {
            if (mEffects[i] != null)
            {
                if (i == mJob + "_" + mSex)
                {
                    mEffects[i].SetActive(true);
                }
                else
                {
                    mEffects[i].SetActive(false);
                }
            }
        }

        // In the ShowJob view, exactly one ZhuanEffect entry is shown for jobs 100 to 102; for any
        // other job, the three are left as they were.
        if (mChar.mType == NewCharacter.CharPanelType.ShowJob)
        {
            switch (mJob)
            {
                case 100:
                    ZhuanEffect[0].SetActive(true);
                    ZhuanEffect[1].SetActive(false);
                    ZhuanEffect[2].SetActive(false);
                    break;
                case 101:
                    ZhuanEffect[0].SetActive(false);
                    ZhuanEffect[1].SetActive(true);
                    ZhuanEffect[2].SetActive(false);
                    break;
                case 102:
                    ZhuanEffect[0].SetActive(false);
                    ZhuanEffect[1].SetActive(false);
                    ZhuanEffect[2].SetActive(true);
                    break;
            }
        }
        else
        {
            // Outside ShowJob, the job's effect is moved under the job title object at a per-job
            // offset and the other two are hidden. CloseAllEffect already hid JobEffect, so an
            // unknown job leaves all three hidden.
            switch (mJob)
            {
                case 100:
                    JobEffect[0].transform.parent = JobTitleRQ.transform;
                    JobEffect[0].transform.localPosition = new UnityEngine.Vector3(1.0f, 177.0f, 0);
                    JobEffect[0].SetActive(true);
                    JobEffect[1].SetActive(false);
                    JobEffect[2].SetActive(false);
                    break;
                case 101:
                    JobEffect[0].SetActive(false);
                    JobEffect[1].transform.parent = JobTitleRQ.transform;
                    JobEffect[1].transform.localPosition = new UnityEngine.Vector3(0.0f, 62.0f, 0);
                    JobEffect[1].SetActive(true);
                    JobEffect[2].SetActive(false);
                    break;
                case 102:
                    JobEffect[0].SetActive(false);
                    JobEffect[1].SetActive(false);
                    JobEffect[2].transform.parent = JobTitleRQ.transform;
                    JobEffect[2].transform.localPosition = new UnityEngine.Vector3(0.0f, -41.0f, 0);
                    JobEffect[2].SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// ZhuanEffect is not touched here; AdjustEffect sets its entries directly in the ShowJob view.
    /// </summary>
    private void CloseAllEffect()
    {
        foreach (UnityEngine.GameObject i in mEffects.Values)
        {
            if (i != null)
            {
                i.SetActive(false);
            }
        }

        foreach (UnityEngine.GameObject i in JobEffect)
        {
            if (i != null)
            {
                i.SetActive(false);
            }
        }
    }
}
