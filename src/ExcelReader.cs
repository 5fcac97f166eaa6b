/*
 * Loads a CSV file from streaming assets into a shared static string, then pulls one category's
 * key/value rows out of that string. readExcelFile must finish before readData runs, because
 * readData parses ExcelString. A section starts at a row whose first field equals the category and
 * ends at a ",," row.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExcelReader
{
    public static string ExcelString;

    public static IEnumerator readExcelFile()
    {
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "datatable.csv");
        WWW www = new WWW(filePath);
        // Spins until the download is done, so the whole file is read within the coroutine's first
        // step.
        while (!www.isDone) { }

        ExcelString = System.Text.Encoding.UTF8.GetString(www.bytes);
        yield return true;
    }

    public Hashtable readData(string category)
    {
        Hashtable categoryData = new Hashtable();
        StringReader strReader = new StringReader(ExcelString);
        string buf = "";

        while (buf != null)
        {
            if (checkStart(buf, category))
            {
                buf = strReader.ReadLine();
                // Example: with category "speed", the rows "speed,x", "a,1", "b,2", ",," give
                // {a:"1", b:"2"}, and the header row is not stored. A duplicate key makes
                // Hashtable.Add throw, which is logged and rethrown.
                while (checkEnd(buf) == true)
                {
                    try
                    {
                        Debug.Log(buf.Split(',')[0] + ":" + buf.Split(',')[1]);
                        categoryData.Add(buf.Split(',')[0], buf.Split(',')[1]);

                    }
                    catch (Exception e)
                    {
                        Debug.Log("엑셀 데이터 리딩 과정에서 오류 발생");
                        Debug.Log(e);
                        throw;

                    }

                    buf = strReader.ReadLine();
                }
            }
            buf = strReader.ReadLine();
        }

        return categoryData;

    }
    bool checkStart(string input, string category)
    {
        Debug.Log(input);
        if (input.Contains(",") == true && input.Split(',')[0] == category)
            return true;
        return false;
    }
    bool checkEnd(string input)
    {
        if (input == ",,")
            return false;
        return true;
    }

}
