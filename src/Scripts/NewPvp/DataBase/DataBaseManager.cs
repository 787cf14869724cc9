/*
 * Runs SQL commands against PostgreSQL through Npgsql on pool threads and hands the results back
 * on the main thread. ExecuteSQLCommand starts a task and queues it with a deadline. Each Update
 * delivers finished or expired requests to the command's OnComplete, as column names and rows of
 * strings, or as nulls on timeout or error. A persistent object is created on the first command so
 * that Update runs every frame. CompleteRequests lets the host wait for pending replies before it
 * runs a frame.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Npgsql;
using UnityEngine;

public class DataBaseManager : MonoBehaviour
{
    /// <summary>
    /// Columns are matched by name; only id and name are read and the others are ignored. data must
    /// be at least as long as columns.
    /// </summary>
    public class PlayerSnapshot
    {
        public string ID;
        public PlayerParams PlayerParams = new PlayerParams();

        public PlayerSnapshot(string[] columns, string[] data)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                switch (columns[i])
                {
                    case "id":
                        ID = data[i];
                        break;
                    case "name":
                        PlayerParams.Name = data[i];
                        break;
                }
            }
        }
    }

    private class Request
    {
        public SQLCommandGetValues Command;
        public Task<KeyValuePair<string[], List<string[]>>> Task;
        /// <summary>
        /// The value of Time.realtimeSinceStartup after which an unfinished request counts as timed
        /// out.
        /// </summary>
        public float Deadline;
    }

    private static DataBaseManager instance;
    private readonly List<Request> requests = new List<Request>();

    //Строка подключения к базе: переменная окружения TANKS_DB
    private static string ConnectionString
    {
        get { return Environment.GetEnvironmentVariable("TANKS_DB"); }
    }

    public static void ExecuteSQLCommand(SQLCommandGetValues command)
    {
        if (instance == null)
        {
            instance = new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            DontDestroyOnLoad(instance.gameObject);
        }
        // Task.Run starts the query at once. A Timeout of 5 sent at 12.0 seconds gives a Deadline
        // of 17.0.
        instance.requests.Add(new Request { Command = command, Task = Task.Run(() => Execute(command)), Deadline = Time.realtimeSinceStartup + command.Timeout });
    }

    //Дождаться ответов на отправленные запросы сейчас, а не в следующем кадре
    public static void CompleteRequests()
    {
        if (instance == null)
            return;
        foreach (var request in instance.requests)
        {
            // Each request is waited on for up to its own Timeout. A Deadline of 0 then makes
            // Update deliver every request: a finished one with its data, an unfinished one as a
            // timeout.
            Task.WaitAny(new Task[] { request.Task }, TimeSpan.FromSeconds(request.Command.Timeout));
            request.Deadline = 0f;
        }
        // Update is called directly so that the replies are delivered now, not in the next frame.
        instance.Update();
    }

    private static KeyValuePair<string[], List<string[]>> Execute(SQLCommandGetValues command)
    {
        using (var connection = new NpgsqlConnection(ConnectionString))
        {
            connection.Open();
            using (var sql = new NpgsqlCommand(command.Command, connection))
            {
                // The timeout is rounded up to whole seconds, with a minimum of one: 2.3 gives 3,
                // and 0.4 gives 1.
                sql.CommandTimeout = Math.Max(1, (int)Math.Ceiling(command.Timeout));
                using (var reader = sql.ExecuteReader())
                {
                    var columns = new string[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                        columns[i] = reader.GetName(i);
                    var rows = new List<string[]>();
                    while (reader.Read())
                    {
                        var row = new string[columns.Length];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                        rows.Add(row);
                    }
                    return new KeyValuePair<string[], List<string[]>>(columns, rows);
                }
            }
        }
    }

    //Ответ приходит в первом кадре после его получения, кадр его не ждёт; не дождались за Timeout - ответа нет (null)
    private void Update()
    {
        // The list is copied and cleared first, so commands queued from inside OnComplete land in
        // the fresh list and are not touched in this pass.
        var current = requests.ToArray();
        requests.Clear();
        foreach (var request in current)
        {
            if (!request.Task.IsCompleted && Time.realtimeSinceStartup < request.Deadline)
            {
                requests.Add(request);
                continue;
            }
            string[] columns = null;
            List<string[]> rows = null;
            try
            {
                if (request.Task.IsCompleted)
                {
                    // Result of a faulted task throws AggregateException, which is caught below;
                    // OnComplete then still gets nulls.
                    columns = request.Task.Result.Key;
                    rows = request.Task.Result.Value;
                }
                else
                {
                    Debug.Log("SQL " + request.Command.Name + ": timeout");
                }
            }
            catch (AggregateException e)
            {
                Debug.Log("SQL " + request.Command.Name + ": " + e.GetBaseException().Message);
            }
            if (request.Command.OnComplete != null)
                request.Command.OnComplete(columns, rows);
        }
    }
}
