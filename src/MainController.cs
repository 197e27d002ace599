/*
 * Runs a configurable Life-like cellular automaton on a grid of UI toggles, where a toggle that is
 * on is a live cell. Birth and survival neighbor counts come from a preset B/S rule picked in a
 * dropdown or from digits the user types. Starting patterns are placed from RLE strings, either a
 * default one in Awake or one picked on the import panel. Each generation first counts live
 * neighbors for every cell and then applies the rule, and the board after each generation is
 * appended to a history list. Stepping back and forward replays stored boards through an offset
 * from the newest generation, while running or single-stepping continues from the newest stored
 * board.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class MainController : MonoBehaviour
{
    public GameObject ImportPanel;
    public GameObject AboutPanel;
    public GameObject SettingPanel;
    public Dropdown ChooseFormula;
    public Text FormulaText;
    public InputField B_input;
    public InputField S_input;
    public GameObject FormulaCheckPanel;
    public Text FormulaCheckResult;
    public Button RunButton;
    public Button RunOneStepButton;
    public Button StopButton;
    public Button PreviousStepButton;
    public Button NextStepButton;
    public Button RandomButton1;
    public Button RandomButton2;
    public Text WholeSteps;
    public Text ShowSteps;

    /// <summary>
    /// n is the row length and m the row count: the neighbor code reads index i as row i / n and
    /// column i % n, so the last index it uses is n * m - 1 = 3749 and CellToggles must hold that
    /// many cells in row-major order.
    /// </summary>
    private int m = 75;
    private int n = 50;
    /// <summary>
    /// While true, FixedUpdate advances generations on its own; BeginRun sets it and StopRun,
    /// BackToInit and ClearAll clear it.
    /// </summary>
    private bool ifRun = false;
    private float speed = 4;//加速步进，现暂定 1/s 再递增为 4/s ， 20/s ， 60/s
    public Text SpeedText;
    /// <summary>
    /// Accumulates deltaTime scaled by speed; a generation is computed each time it passes 1.
    /// </summary>
    private float time = 0;

    //生命历史列表
    private List<List<bool>> historyList = new List<List<bool>>();
    /// <summary>
    /// Index in historyList of the newest generation, where historyList[0] is the board recorded
    /// when stepping first began; it stays equal to historyList.Count - 1 once history is seeded.
    /// </summary>
    private int currentStep;//当前的轮次
    /// <summary>
    /// How many generations the shown board is behind currentStep; 0 means the newest generation is
    /// on screen.
    /// </summary>
    private int stepsBack;//下一步，上一步点击后的下一步

    private GameObject CellPanel;
    /// <summary>
    /// Cells holds every child Image of the panel, CellList keeps those whose name contains "Slay",
    /// and BornList receives the rest.
    /// </summary>
    private Image[] Cells;
    private List<Image> CellList = new List<Image>();
    /// <summary>
    /// Parallel to CellList by index; every read and write of cell state goes through these
    /// toggles.
    /// </summary>
    private List<Toggle> CellToggles = new List<Toggle>();
    private List<Image> BornList = new List<Image>();

    //Import Panel
    private int importIndex = 0;
    public GameObject Content;
    Image[] importImageArr;
    Text[] importTextArr;
    Button[] importButtonArr;

    //规则和经典图案
    //规则
    List<string> formulaList = new List<string> { 
        "B3/S23",
        "B3/S236",
        "B3/S2367",
        "B3/S23678",
        "B3/S2368",
        "B3/S237",
        "B3/S2378",
        "B3/S238",
        "B36/S23",
        "B36/S237",
        "B36/S2378",
        "B1/S1234(类似分形的自动展开)",
        "B368/S23",
        "B368/S238",
        "B1/S12578",
        "B12/S34678",
        "B0/S0(模拟繁殖力超强，厌密植生物)",
        "B123/S01234(模拟繁殖力强，较耐密植生物)",
        "B123/S567(模拟繁殖力强，耐密植生物)",
        "B03/S23"
    };
    /// <summary>
    /// Filled in Start in the same order as formulaList, holding the birth and survival digit
    /// strings of each preset, e.g. "36" and "23" for "B36/S23".
    /// </summary>
    List<string> formulaList_B = new List<string>{};
    List<string> formulaList_S = new List<string> { };
    /// <summary>
    /// The rule in force: a dead cell is born when its live-neighbor count is in B_list, and a live
    /// cell survives when its count is in S_list. It starts as B3/S23 to match the defaults Start
    /// writes into the input fields.
    /// </summary>
    List<int> B_list = new List<int> { 3 };
    List<int> S_list = new List<int> { 2, 3 };
    //经典图案
    List<Sprite[]> imgList = new List<Sprite[]>();
    /// <summary>
    /// nameArr, formulaArr and imgList are indexed the same way, first by category (0 to 3) and
    /// then by item, so each item's name, RLE string and sprite must sit at the same positions.
    /// </summary>
    string[][] nameArr = new string[4][];
    string[] name_0 = new string[] {
        "方块",
        "面包",
        "蜂巢",
        "大船",
        "小船",
        "花",
        "池塘",
        "蛇",
        "航空母舰",
        "独木舟",
        "芒果",
        "鸭子"
    };
    string[] name_1 = new string[] {
        "信号灯(T=2)",
        "蟾蜍(T=2)",
        "烽火(T=2)",
        "脉冲星(T=3)",
        "慨影(T=15)"
    };
    string[] name_2 = new string[] {
        "滑翔机(T=4)",
        "太空船(T=4)"
    };
    string[] name_3 = new string[] {
        "蜂王梭(T=30)",
        "高斯帕滑翔机枪(T=30)"
    };

    string[][] formulaArr = new string[4][];
    /// <summary>
    /// RLE patterns: x and y give the width and height, and after the rule token, b is a dead cell,
    /// o a live cell, $ ends a row and ! ends the pattern. A number before a symbol repeats it, so
    /// "bo$2bo$3o!" is a 3-by-3 glider. rule() finds the body by searching for the token "B3/S23",
    /// which is why the body follows it directly.
    /// </summary>
    string[] formula_0 = new string[] {
        "x = 2, y = 2, rule = B3/S232o$2o!",
        "x = 4, y = 4, rule = B3/S23b2o$o2bo$bobo$2bo!",
        "x = 4, y = 3, rule = B3/S23b2o$o2bo$b2o!",
        "x = 3, y = 3, rule = B3/S23b2o$obo$2o!",
        "x = 3, y = 3, rule = B3/S232o$obo$bo!",
        "x = 3, y = 3, rule = B3/S23bo$obo$bo!",
        "x = 4, y = 4, rule = B3/S23b2o$o2bo$o2bo$b2o!",
        "x = 4, y = 2, rule = B3/S232obo$ob2o!",
        "x = 4, y = 3, rule = B3/S232o$o2bo$2b2o!",
        "x = 5, y = 5, rule = B3/S233b2o$4bo$3bo$obo$2o!",
        "x = 5, y = 4, rule = B3/S23b2o$o2bo$bo2bo$2b2o!",
        "x = 5, y = 6, rule = B3/S232b2o$bo2bo$bob2o$2obo$o2bo$b2o!"
    };
    string[] formula_1 = new string[] {
        "x = 3, y = 1, rule = B3/S233o!",
        "x = 4, y = 2, rule = B3/S23b3o$3o!",
        "x = 4, y = 4, rule = B3/S232o$2o$2b2o$2b2o!",
        "x = 13, y = 13, rule = B3/S232b3o3b3o2$o4bobo4bo$o4bobo4bo$o4bobo4bo$2b3o3b3o2$2b3o3b3o$o4bobo4bo$o4bobo4bo$o4bobo4bo2$2b3o3b3o!",
        "x = 3, y = 16, rule = B3/S23bo$obo3$3o$3o$bo3$bo$3o$3o3$obo$bo!"
    };
    string[] formula_2 = new string[] {
        "x = 3, y = 3, rule = B3/S23bo$2bo$3o!",
        "x = 5, y = 4, rule = B3/S23b2o$4o$2ob2o$2b2o!" 
    };
    string[] formula_3 = new string[] {
        "x = 22, y = 7, rule = B3/S239bo$7bobo$6bobo$2o3bo2bo11b2o$2o4bobo11b2o$7bobo$9bo!",
        "x = 36, y = 9, rule = B3/S2324bo$22bobo$12b2o6b2o12b2o$11bo3bo4b2o12b2o$2o8bo5bo3b2o$2o8bo3bob2o4bobo$10bo5bo7bo$11bo3bo$12b2o!"
    };

    private void Awake()
    {
        // Awake collects the cells and places a 3-by-5 default pattern through rule(), which calls
        // ClearAll; the UI references must therefore be assigned before this object wakes.
        CellPanel = transform.Find("View/Panel").gameObject;
        Cells = transform.Find("View/Panel").GetComponentsInChildren<Image>();
        for (int i = 0; i < Cells.Length; i++)
        {
            // Only children whose name contains "Slay" count as cells, and their order in the
            // hierarchy becomes the grid index.
            if (Cells[i].name.IndexOf("Slay") > -1)
                CellList.Add(Cells[i]);
            else
                BornList.Add(Cells[i]);
        }
        for (int i = 0; i < CellList.Count; i++)
        {
            CellToggles.Add(CellList[i].GetComponent<Toggle>());
        }

        //初始化
        rule("x = 3, y = 5, rule = B3/S232o$b2o3$3o!");

        //经典图案
        importImageArr = Content.GetComponentsInChildren<Image>();
        // The import panel's Images, Texts and Buttons are gathered in hierarchy order;
        // ImportContentIndex relies on that order.
        importTextArr = Content.GetComponentsInChildren<Text>();
        importButtonArr = Content.GetComponentsInChildren<Button>();

        ChooseFormula.AddOptions(formulaList);
        // On a dropdown change, the rule text and both rule lists are rebuilt from the chosen
        // preset. This reads formulaList_B and formulaList_S, so it depends on Start having filled
        // them.
        ChooseFormula.onValueChanged.AddListener(delegate (int index) {
            string str = formulaList[index];
            // Drops the description in parentheses for display, so "B0/S0(...)" is shown as
            // "B0/S0".
            int firstIndex = str.IndexOf("(");
            if (firstIndex == -1)
            {
                FormulaText.text = str;
            }
            else
            {
                FormulaText.text = str.Substring(0, firstIndex);
            }

            //更改出生条件和存活条件
            B_list.Clear();
            // Each character is one digit, so "36" gives B_list {3, 6}; the print calls only log
            // each digit added.
            string strb = formulaList_B[index];
            for (int i = 0; i < strb.Length; i++)
            {
                char c = strb[i];
                Int32 num = Convert.ToInt32(c.ToString());
                B_list.Add(num);
                print("b add:" + num);
            }
            S_list.Clear();
            strb = formulaList_S[index];
            for (int i = 0; i < strb.Length; i++)
            {
                char c = strb[i];
                Int32 num = Convert.ToInt32(c.ToString());
                S_list.Add(num);
                print("s add:" + num);
            }
        
        });

    }

    // Start is called before the first frame update
    void Start()
    {

        // Splits each preset into digit strings: for "B36/S23", "/" is at 3, so B is Substring(1,
        // 2) = "36" and S starts at 5, giving "23". With a description, e.g. "B1/S1234(...)", "("
        // is at 8, so S is Substring(4, 8 - 2 - 2) = "1234".
        for (int i = 0; i < formulaList.Count; i++)
        {
            string str = formulaList[i].Replace(" ", "");
            Int32 firstIndex = str.IndexOf("/");
            Int32 secondIndex = str.IndexOf("(");
            string str_B = str.Substring(1, firstIndex - 1);
            string str_S = secondIndex == -1?str.Substring(firstIndex + 2):str.Substring(firstIndex + 2, secondIndex - firstIndex - 2);
            formulaList_B.Add(str_B);
            formulaList_S.Add(str_S);
        }

        // Mirrors the initial B_list {3} and S_list {2, 3} so the custom-rule inputs start with
        // the rule in force.
        B_input.text = "3";
        S_input.text = "23";

        //导入map
        nameArr[0] = name_0;
        // Category 0 uses the name_0 and formula_0 lists, and so on through 3, matching the order
        // in which sprite arrays are added to imgList below.
        nameArr[1] = name_1;
        nameArr[2] = name_2;
        nameArr[3] = name_3;
        formulaArr[0] = formula_0;
        formulaArr[1] = formula_1;
        formulaArr[2] = formula_2;
        formulaArr[3] = formula_3;
        
        //稳定状态
        Sprite img_0_0 = Resources.Load<Sprite>("稳定状态/方块");
        // Each sprite array must keep the order of the matching name array; Resources.Load yields
        // null for a missing asset, which would leave that entry's picture empty.
        Sprite img_0_1 = Resources.Load<Sprite>("稳定状态/面包");
        Sprite img_0_2 = Resources.Load<Sprite>("稳定状态/蜂巢");
        Sprite img_0_3 = Resources.Load<Sprite>("稳定状态/大船");
        Sprite img_0_4 = Resources.Load<Sprite>("稳定状态/小船");
        Sprite img_0_5 = Resources.Load<Sprite>("稳定状态/花");
        Sprite img_0_6 = Resources.Load<Sprite>("稳定状态/池塘");
        Sprite img_0_7 = Resources.Load<Sprite>("稳定状态/蛇");
        Sprite img_0_8 = Resources.Load<Sprite>("稳定状态/航空母舰");
        Sprite img_0_9 = Resources.Load<Sprite>("稳定状态/独木舟");
        Sprite img_0_10 = Resources.Load<Sprite>("稳定状态/芒果");
        Sprite img_0_11 = Resources.Load<Sprite>("稳定状态/鸭子");
        Sprite[] temp = new Sprite[] 
            { 
                img_0_0,
                img_0_1,
                img_0_2,
                img_0_3,
                img_0_4,
                img_0_5,
                img_0_6,
                img_0_7,
                img_0_8,
                img_0_9,
                img_0_10,
                img_0_11
            };
        imgList.Add(temp);

        //震荡状态
        Sprite img_1_0 = Resources.Load<Sprite>("震荡状态/信号灯");
        Sprite img_1_1 = Resources.Load<Sprite>("震荡状态/蟾蜍");
        Sprite img_1_2 = Resources.Load<Sprite>("震荡状态/烽火");
        Sprite img_1_3 = Resources.Load<Sprite>("震荡状态/脉冲星");
        Sprite img_1_4 = Resources.Load<Sprite>("震荡状态/慨影");
        temp = new Sprite[]
            {
                img_1_0,
                img_1_1,
                img_1_2,
                img_1_3,
                img_1_4
            };
        imgList.Add(temp);

        //移动震荡
        Sprite img_2_0 = Resources.Load<Sprite>("移动震荡/滑翔机");
        Sprite img_2_1 = Resources.Load<Sprite>("移动震荡/太空船");
        temp = new Sprite[]
            {
                img_2_0,
                img_2_1
            };
        imgList.Add(temp);

        //经典图案
        Sprite img_3_0 = Resources.Load<Sprite>("经典图案/蜂王梭");
        Sprite img_3_1 = Resources.Load<Sprite>("经典图案/高斯帕滑翔机枪");
        temp = new Sprite[]
            {
                img_3_0,
                img_3_1
            };
        imgList.Add(temp);
        // Runs after imgList is filled because ImportContentIndex reads it; this shows category 0
        // first.
        ChooseImportIndex(0);
    }

    /// <summary>
    /// Advances one generation whenever the scaled time passes 1. For example, with a 0.02 s fixed
    /// step and speed 4, each call adds 0.08, so the 13th call (1.04) triggers a generation.
    /// Resetting time to 0 rather than subtracting 1 drops the overshoot.
    /// </summary>
    void FixedUpdate()
    {
        if (ifRun)
        {
                //按照更新一次计算一次
            time += Time.deltaTime * speed;
            if (time > 1)
            {
                CalculateResult();
                time = 0;
            }
        }
    }

    /// <summary>
    /// Starts automatic stepping. The current board is recorded as generation 0 only when history
    /// is empty, so resuming after StopRun continues the existing history. The step, random and
    /// single-step buttons are hidden while running.
    /// </summary>
    public void BeginRun()
    {
        //将进化历史记录下来
        if (historyList.Count == 0)
        {
            historyList.Add(getCurrentLives());
        }
        if (!ifRun)
            StopButton.gameObject.SetActive(true);
        ifRun = true;
        stepsBack = 0;
        RunButton.gameObject.GetComponent<Image>().color = Color.grey;
        PreviousStepButton.gameObject.SetActive(false);
        NextStepButton.gameObject.SetActive(false);
        RandomButton1.gameObject.SetActive(false);
        RandomButton2.gameObject.SetActive(false);
        RunOneStepButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Computes exactly one generation from the newest stored board. Setting stepsBack to 0 moves
    /// the display back to the newest generation first. The ShowSteps text set here is replaced by
    /// CalculateResult once the new board is stored.
    /// </summary>
    public void RunOneStep()
    {
        //将进化历史记录下来
        if (historyList.Count == 0)
        {
            historyList.Add(getCurrentLives());
        }
        stepsBack = 0;
        ShowSteps.text = currentStep + "/";
        CalculateResult();

        PreviousStepButton.gameObject.SetActive(true);
        NextStepButton.gameObject.SetActive(true);
        RandomButton1.gameObject.SetActive(false);
        RandomButton2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops automatic stepping but keeps the history, so the previous and next buttons can browse
    /// what was computed.
    /// </summary>
    public void StopRun()
    {
        ifRun = false;
        StopButton.gameObject.SetActive(false);
        stepsBack = 0;
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        PreviousStepButton.gameObject.SetActive(true);
        NextStepButton.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    public void PreviousStep()
    {
        //先判断是否为0 是的话 禁止运行
        if (currentStep - stepsBack - 1 < 0 || historyList.Count == 0)
            return;

        // Example: with currentStep 3, presses show generations 2, 1 and 0. A fourth press finds 3
        // - 3 - 1 < 0 and does nothing.
        stepsBack++;
        List<bool> list = historyList[currentStep - stepsBack];
        for (int i = 0; i < list.Count; i++)
        {
            CellToggles[i].isOn = list[i];
        }
        ShowSteps.text = (currentStep - stepsBack).ToString() + "/";
    }

    public void NextStep()
    {
        //步数落后于当前步数时才可运行
        if (currentStep < stepsBack || historyList.Count == 0)
            return;

        // When stepsBack is already 0, this redraws the newest generation rather than computing a
        // new one; only RunOneStep and running extend history.
        if(stepsBack >= 1)
            stepsBack--;

        List<bool> list = historyList[currentStep - stepsBack];
        for (int i = 0; i < list.Count; i++)
        {
            CellToggles[i].isOn = list[i];
        }
        ShowSteps.text = (currentStep - stepsBack).ToString() + "/";
    }

    /// <summary>
    /// Returns the board to generation 0 and discards all later history. The restore must come
    /// before ClearHistory because clearing drops historyList[0]; with empty history the board is
    /// left as it is.
    /// </summary>
    public void BackToInit()
    {
        ifRun = false;
        if (historyList.Count > 0)
        {
            List<bool> list = historyList[0];
            for (int i = 0; i < list.Count; i++)
            {
                CellToggles[i].isOn = list[i];
            }
        }
        ClearHistory();
        ReturnZeroNumText();
        WholeSteps.text = "0";
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        RandomButton1.gameObject.SetActive(true);
        RandomButton2.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops running, wipes history and counters, and turns every cell off.
    /// </summary>
    public void ClearAll()
    {
        ifRun = false;
        ClearHistory();
        ReturnZeroNumText();
        WholeSteps.text = "0";
        for (int i = 0; i < CellToggles.Count; i++)
        {
            CellToggles[i].isOn = false;
        }
        RunButton.gameObject.GetComponent<Image>().color = Color.white;
        RandomButton1.gameObject.SetActive(true);
        RandomButton2.gameObject.SetActive(true);
        RunOneStepButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets history and both step counters together so that currentStep == historyList.Count - 1
    /// holds again once history is reseeded.
    /// </summary>
    private void ClearHistory()
    {
        historyList.Clear();
        currentStep = 0;
        stepsBack = 0;
    }

    /// <summary>
    /// Zoom presets scale the cell panel on x and y by 5, 2 or 1, keeping z at 1.
    /// </summary>
    public void IncreasePanel()
    {

        CellPanel.transform.localScale = new Vector3(5, 5, 1);
    }

    public void MiddlePanel()
    {
        CellPanel.transform.localScale = new Vector3(2, 2, 1);
    }

    public void DecreasePanel()
    {
        CellPanel.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Moves through the speed levels 1, 4, 20 and 60 using the displayed text as the current
    /// level. At 60, or with any other value, nothing changes, and text that is not an integer
    /// makes Convert.ToInt32 throw.
    /// </summary>
    public void SpeedUp()
    {
        int currentSpeed = Convert.ToInt32(SpeedText.text);

        switch (currentSpeed)
        {
            case 1:
                SpeedText.text = "4";
                speed = 4;
                break;
            case 4:
                SpeedText.text = "20";
                speed = 20;
                break;
            case 20:
                SpeedText.text = "60";
                speed = 60;
                break;
        }
    }

    /// <summary>
    /// The reverse of SpeedUp; at 1 or any unlisted value it does nothing.
    /// </summary>
    public void SpeedDown()
    {
        int currentSpeed = Convert.ToInt32(SpeedText.text);

        switch (currentSpeed)
        {
            case 4:
                SpeedText.text = "1";
                speed = 1;
                break;
            case 20:
                SpeedText.text = "4";
                speed = 4;
                break;
            case 60:
                SpeedText.text = "20";
                speed = 20;
                break;
        }
    }

    //随机生成5或20个生命细胞

    public void RandomCreate5Cells()
    {
        // Turns on up to 5 cells that are currently off, inside a 30-row by 20-column block
        // covering rows 23 to 52 and columns 15 to 34. Row 0, column 0 gives 50 * 23 + 15 = 1165,
        // and the far corner gives 50 * 52 + 34 = 2634. Only newly lit cells count toward 5, and
        // after 99999 attempts it gives up, which bounds the loop when fewer than 5 cells in the
        // block are free.
        int i = 0;
        int count = 0;//设置一个终止条件，如果画面太满，那么不能随机生成，陷入死循环。
        while (i < 5)
        {
            count++;
            if (count > 99999)
                break;
            int indexRow = UnityEngine.Random.Range(0, 30);//Unity的Random生成的是半开区间
            int indexColumn = UnityEngine.Random.Range(0, 20);
            int cellIndex = n * (23 + indexRow) + 15 + indexColumn;
            if (!CellToggles[cellIndex].isOn)
            {
                CellToggles[cellIndex].isOn = true;
                i++;
            }
        }
    }

    /// <summary>
    /// Same procedure as RandomCreate5Cells with a target of 20 newly lit cells.
    /// </summary>
    public void RandomCreate20Cells()
    {
        int i = 0;
        int count = 0;//设置一个终止条件，如果画面太满，那么不能随机生成，陷入死循环。
        while (i < 20)
        {
            count++;
            if (count > 99999)
                break;
            int indexRow = UnityEngine.Random.Range(0, 30);//Unity的Random生成的是半开区间
            int indexColumn = UnityEngine.Random.Range(0, 20);
            int cellIndex = n * (23 + indexRow) + 15 + indexColumn;
            if (!CellToggles[cellIndex].isOn)
            {
                CellToggles[cellIndex].isOn = true;
                i++;
            }
        }
    }

    public void ShowImportPanel()
    {
        ImportPanel.SetActive(true);
    }

    public void ShowAboutPanel()
    {
        AboutPanel.SetActive(true);
    }

    public void ShowSettingPanel()
    {
        SettingPanel.SetActive(true);
    }

    #region 自定义规则
    //自定义规则校验公式是否正确
    public void UserDefinedFormula()
    {
        // Validates the typed B and S strings and, on success, makes them the rule in force. The
        // pattern accepts each digit 0 to 8 at most once in ascending order, so "23" and "0368"
        // pass while "32", "223" and "9" fail. An empty string also passes, which yields an empty
        // list: no births for B, or no survivors for S.
        string strB = B_input.text;
        string strS = S_input.text;
        string strRex = "^0?1?2?3?4?5?6?7?8?$";
        MatchCollection B_result = Regex.Matches(strB, strRex);
        MatchCollection S_result = Regex.Matches(strS, strRex);
        if (B_result == null || B_result.Count == 0 || S_result == null || S_result.Count == 0)
        {
            FormulaCheckPanel.SetActive(true);
            FormulaCheckResult.text = "校验失败！\n请修改您的规则";
        }
        else
        {
            FormulaCheckPanel.SetActive(true);
            FormulaCheckResult.text = "校验成功！";
            // Digits are parsed one character at a time, so after validation each character maps
            // to a single count from 0 to 8.
            FormulaText.text = "B" + strB + "/S" + strS;

            B_list.Clear();
            for (int i = 0; i < strB.Length; i++)
            {
                char c = strB[i];
                Int32 num = Convert.ToInt32(c.ToString());
                B_list.Add(num);
            }
            S_list.Clear();
            for (int i = 0; i < strS.Length; i++)
            {
                char c = strS[i];
                Int32 num = Convert.ToInt32(c.ToString());
                S_list.Add(num);
            }
        }
    }
    #endregion

    public void QuitGame()
    {
        Application.Quit();
    }

    private void ReturnZeroNumText()
    {
        // stepsBack is also reset so the shown step and the offset agree at 0.
        ShowSteps.text = "0/";//必须重置现在运行到第几步
        stepsBack = 0;
    }

    /// <summary>
    /// Snapshot of every cell's on state, in grid index order, used as a history entry.
    /// </summary>
    private List<bool> getCurrentLives()
    {
        List <bool> list = new List<bool>();
        for (int i = 0; i < CellList.Count; i++)
        {
            list.Add(CellToggles[i].isOn);
        }
        return list;
    }

    /// <summary>
    /// Computes the next generation and stores it.
    /// </summary>
    private void CalculateResult()
    {
        //先刷新至CellPanel中的所有显示活着的标识
        List<bool> list = historyList[currentStep];
        // Redraws the newest stored board first, so computing always continues from
        // historyList[currentStep] even after the user stepped back. This requires history to be
        // seeded, which BeginRun and RunOneStep do.
        for (int i = 0; i < list.Count; i++)
        {
            CellToggles[i].isOn = list[i];
        }

        //获取每个细胞周围的存活情况
        List<int> livesOfAround = GetLivesOfAround();
        //添加至链表(按照基本规则来决定生死)
        List<bool> resultList = new List<bool>();
        // All neighbor counts were taken before this loop, so FundamentalRule can switch toggles
        // as it goes without affecting other cells' counts in the same generation.
        for (int i = 0; i < CellList.Count; i++)
        {
            resultList.Add(FundamentalRule(i, livesOfAround[i]));
        }


        //添加至CellPanel中，游戏存储步骤上限为 999999 次
        if (historyList.Count < 999999)
        {
            // Once history reaches 999999 entries, the result is not stored and the counters do
            // not advance, so the next call starts again from the same stored board.
            historyList.Add(resultList);
            currentStep++;
            WholeSteps.text = currentStep.ToString();
            ShowSteps.text = (currentStep - stepsBack).ToString() + "/";
        }

    }

    //获取CellPanel中所有细胞周围的存活细胞情况（基于生命游戏基本规则）
    // 活者总数（八方格中），利用其构建无解析式的生命游戏规则
    private List<int> GetLivesOfAround()
    {
        // One count per cell, in grid index order, of how many of its neighbors are currently on;
        // counts range from 0 to 8 in the interior, up to 5 on edges and up to 3 in corners.
        List<int> livesOfAround = new List<int>();
        for (int i = 0; i < CellList.Count; i++)
        {
            int[] indexOfAround = GetCellIndexOfAround(i);
            int result = 0;
            for (int j = 0; j < indexOfAround.Length; j++)
            {
                if (CellToggles[indexOfAround[j]].isOn)
                    result++;
            }
            livesOfAround.Add(result);
        }

        return livesOfAround;
    }
    //得到需要遍历一定周围细胞的索引数组
    private int[] GetCellIndexOfAround(int i)
    {
        // Neighbors do not wrap around edges. Corners get 3 indices, other edge cells 5, and
        // interior cells 8. For example, i = 51 (row 1, column 1) gives 0, 1, 2, 52, 102, 101, 100
        // and 50; the top-right corner i = 49 gives 48, 98 and 99.
        if (i < n)//i 为 第一行的位置
        {
            if (i == 0)//i 为左上角位置
            {
                return new int[] { i + 1, n, n + 1 };
            }
            else if (i == n - 1)//i 为右上角位置
            {
                return new int[] { i - 1, 2 * n - 2, 2 * n - 1 };
            }
            else//横向首行
            {
                return new int[] { i - 1, i + 1, n + i - 1, n + i, n + i + 1 };
            }
        }
        else if (i >= n && i < n * (m - 1))//i 为不在首尾行的位置
        {
            // A remainder of 0 means column 0, so the left-hand neighbors are omitted; a remainder
            // of n - 1 means the last column, so the right-hand ones are omitted.
            if (i % n == 0)//纵向靠左首行
            {
                return new int[] { i - n, i - n + 1, i + 1, i + n, i + n + 1 };
            }
            else if (i % n == n - 1)//纵向靠右首行
            {
                return new int[] { i - n, i - n - 1, i - 1, i - 1 + n, i + n };
            }
            else//中间部位
            {
                return new int[] { i - n - 1, i - n, i - n + 1, i + 1, i + 1 + n, i + n, i + n - 1, i - 1 };
            }
        }
        else //i 为 尾行的位置
        {
            // Indices from n * (m - 1) = 3700 up to 3749 form the bottom row.
            if (i == n * (m - 1))//i 是 左下角 位置
            {
                return new int[] { i - n, i - n + 1, i + 1 };
            }
            else if (i == n * m - 1)//i 是 右下角 位置
            {
                return new int[] { i - 1, i - 1 - n, i - n };
            }
            else//横向末行
            {
                return new int[] { i - 1, i - 1 - n, i - n, i - n + 1, i + 1 };
            }
        }
    }

    //给出生和存活细胞添加自定义规则（行为判定规则）
    private bool FundamentalRule(int i, int num)
    {
        // Returns the cell's next state and also sets its toggle to match. A live cell stays alive
        // only if num is in S_list, and a dead cell becomes alive only if num is in B_list. For
        // example, under B3/S23 a live cell with 4 neighbors dies, and a dead cell with 3 becomes
        // alive.
        if (CellToggles[i].isOn)//活着的细胞
        {
            bool result = false;
            foreach (int _num in S_list)
            {
                if (num == _num)
                    result = true;
            }
            if (!result)
            {
                CellToggles[i].isOn = false;
                return false;
            }
            else
                return true;
            
        }
        else//死亡的细胞
        {
            bool result = false;
            foreach (int _num in B_list)
            {
                if (num == _num)
                    result = true;
            }
            if (result)
            {
                CellToggles[i].isOn = true;
                return true;
            }
            else
                return false;
        }
    }


    #region 颗粒规则网址字符串解析
    //解析颗粒规则的公式（按可以表述的颗粒数来读取）
    //1.解析前面的首行部分，获取x和y的值
    //2.顺次读取每一行关于规则的解析
    public void rule(string str)
    {
        // Parses an RLE string and draws it centered on a cleared board. For
        // "x=3,y=5,rule=B3/S232o$b2o3$3o!", x = 3 and y = 5 are read between each "=" and the
        // following ",", and the body is "2o$b2o3$3o!".
        str = str.Replace(" ", "").Replace("\n", "");
        Int32 indexOfx = str.IndexOf("=");
        Int32 indexOfy = str.IndexOf("=", indexOfx + 1);
        Int32 indexCommaX = str.IndexOf(",");
        Int32 indexCommaY = str.IndexOf(",", indexCommaX + 1);
        // Adding 5 here and 1 more in the Substring below starts the body just after the
        // six-character token "B3/S23".
        Int32 index = str.IndexOf("B3/S23") + 5;
        Int32 x = Convert.ToInt32(str.Substring(indexOfx + 1, indexCommaX - indexOfx - 1));
        Int32 y = Convert.ToInt32(str.Substring(indexOfy + 1, indexCommaY - indexOfy - 1));
        string getStr = str.Substring(index + 1).Replace(" ", "").Replace("\n", "");
        // The trailing "!" is cut off before splitting on "$". In the example, the rows "2o",
        // "b2o3" and "3o" expand to five rows: [on, on], [off, on, on], two empty rows, and [on,
        // on, on].
        string[] rows = getStr.Substring(0, getStr.Length - 1).Split('$');
        List<List<bool>> rowBoolList = new List<List<bool>>();
        for(int i = 0; i < rows.Length; i++)
        {
            // ResolveOneRow returns a shared list that it clears on its next call, so the row
            // lists are copied out here immediately.
            List<List<bool>> result = ResolveOneRow(rows[i]);
            for(int j = 0; j < result.Count; j++)
            {
                rowBoolList.Add(result[j]);
            }
        }
        // Loading a pattern also resets history, counters and all cells.
        ClearAll();
        //赋值到画布上的存活细胞
        Int32 startX = (n - x) / 2;
        Int32 startY = (m - y) / 2;
        for(int k = startY; k < startY + y; k++)
        {
            if(rowBoolList.Count > k - startY)
            {
                for (int w = startX; w < startX + x; w++)
                {
                    // Empty rows and rows shorter than x are padded with dead cells out to width
                    // x.
                    if (rowBoolList[k - startY].Count == 0 || rowBoolList[k - startY].Count <= w - startX)
                    {
                        CellToggles[w + n * (k - 1)].isOn = false;
                    }
                    else
                    {
                        if (rowBoolList[k - startY][w - startX])
                        {
                            CellToggles[w + n * (k - 1)].isOn = true;
                        }
                        else
                        {
                            CellToggles[w + n * (k - 1)].isOn = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shared between ResolveOneRow and Resolve_b_o_structure: the last list is the row being
    /// filled, and extra empty lists stand for blank rows produced by a run count before "$".
    /// </summary>
    List<List<bool>> rowBoolList = new List<List<bool>>();
    /// <summary>
    /// Expands one "$"-separated piece into one or more rows. A piece that starts with live cells
    /// is handled here, e.g. "2o" gives two on cells, with a missing count meaning 1; anything left
    /// after that first o-run, or a piece that starts with a b-run, goes to Resolve_b_o_structure.
    /// </summary>
    private List<List<bool>> ResolveOneRow(string s)
    {
        rowBoolList.Clear();
        rowBoolList.Add(new List<bool>());
        Int32 oFirstIndex = s.IndexOf("o");
        Int32 bFirstIndex = s.IndexOf("b");
        if (bFirstIndex == -1 || bFirstIndex > oFirstIndex)
        {
            Int32 num = oFirstIndex == 0 ? 1 : Convert.ToInt32(s.Substring(0, oFirstIndex));
            for (int j = 0; j < num; j++)
            {
                rowBoolList[rowBoolList.Count - 1].Add(true);
            }
            if (s.Length > oFirstIndex + 1)
            {
                Resolve_b_o_structure(s.Substring(oFirstIndex + 1));
            }
        }
        else
        {
            Resolve_b_o_structure(s);
        }

        return rowBoolList;
    }

    //解析规则表达式
    private void Resolve_b_o_structure(string str)
    {
        // Consumes pairs of an optional-count b-run followed by an optional-count o-run, recursing
        // on the rest. For "b2o3", bNum = 1 and oNum = 2, giving off, on, on; the leftover "3" is
        // a bare count.
        Int32 bIndex = str.IndexOf("b");
        Int32 oIndex = str.IndexOf("o");
        // A b-run with no later o-run is logged as a format error and stops parsing of this piece,
        // leaving the cells read so far.
        if (oIndex == -1 && bIndex != -1)
        {
            Debug.LogError("公式格式错误！！");
            return;
        }

        // A bare number n before "$" means n row breaks in total; "$" supplies one, so n - 1 empty
        // rows are added here, e.g. "3" adds two.
        if (bIndex == -1)
        {//全活行
            Int32 num = Convert.ToInt32(str);
            for (int i = 0; i < num - 1; i++)
            {
                rowBoolList.Add(new List<bool>());
            }
            return;
        }

        Int32 bNum = bIndex > 0 ? Convert.ToInt32(str.Substring(0, bIndex)) : 1;
        // The o count is the text between b and o, defaulting to 1 when they are adjacent; "2b3o"
        // gives 2 off cells and then 3 on cells.
        Int32 oNum = oIndex > bIndex + 1 ? Convert.ToInt32(str.Substring(bIndex + 1, oIndex - bIndex - 1)) : 1;

        for (int j = 0; j < bNum; j++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(false);
        }
        for (int j = 0; j < oNum; j++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(true);
        }
        if (str.Length > oIndex + 1)
        {
            Resolve_b_o_structure(str.Substring(oIndex + 1));
        }
    }
    #endregion



    #region 漂亮图样导入
    /// <summary>
    /// Shows category k (0 to 3) of the example patterns in the import panel.
    /// </summary>
    public void ChooseImportIndex(int k)
    {
        importIndex = k;
        ImportContentIndex();
    }

    private void ImportContentIndex()
    {
        // Buttons beyond the category's item count have their parent hidden, so one set of slots
        // serves categories of 12, 5, 2 and 2 items.
        for (int i = 0; i < importButtonArr.Length; i++)
        {
            if (nameArr[importIndex].Length > i)
            {
                importButtonArr[i].transform.parent.gameObject.SetActive(true);
                // This indexing relies on each slot contributing two Images and two Texts in
                // hierarchy order, with the picture as the second Image and the name as the first
                // Text.
                importImageArr[i * 2 + 1].sprite = imgList[importIndex][i];
                importTextArr[i * 2].text = nameArr[importIndex][i];
                // A copy of i is captured so each button's listener keeps its own item index
                // instead of the loop's final value.
                int temp = i;
                // Clears listeners left from the previous category so that one click loads only
                // one pattern.
                importButtonArr[i].onClick.RemoveAllListeners();
                importButtonArr[i].onClick.AddListener(delegate ()
                {
                    rule(formulaArr[importIndex][temp]);
                });
            }
            else
            {
                importButtonArr[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
