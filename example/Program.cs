using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Старт игры без Unity: сцены, главное меню, команды хоста из стандартного ввода.
Scenes.Register();
SceneManager.LoadScene("MainMenu");
Host.Run(Console.In);
