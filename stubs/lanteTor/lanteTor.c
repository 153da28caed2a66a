/*
 * Stand-in for the launcher named lanteTor, not the launcher itself: a process named lanteTor that
 * starts the service runner (with mono) as its child, so that the runner takes its demo path, and
 * waits for it.
 * Start: stubs/lanteTor/bin/lanteTor PATH/ZalnoTo.lanteTor.SiLAServiceRunner.exe
 */
#include <stdio.h>
#include <sys/wait.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc < 2)
    {
        fprintf(stderr, "usage: lanteTor PATH/ZalnoTo.lanteTor.SiLAServiceRunner.exe\n");
        return 2;
    }

    pid_t runner = fork();
    if (runner == 0)
    {
        execlp("mono", "mono", argv[1], (char *)NULL);
        perror("mono");
        _exit(127);
    }

    int status = 0;
    waitpid(runner, &status, 0);
    return WIFEXITED(status) ? WEXITSTATUS(status) : 1;
}
